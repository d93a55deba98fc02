/*
 * Builds the collection screen from a semicolon-separated CSV. Each data row becomes a
 * CollectionItem with silver, gold, platinum or GDC parts, whose unlock flags come from a
 * CollectionManager, plus a board prefab instance placed under the grid. Initialise must run
 * first, because it creates the manager and the texture list that the other methods use. Boards
 * queue themselves through AskForTexture. SwitchTextures then unloads the previous illustrations,
 * loads one per queued board asynchronously and gives each board its texture. m_state lets another
 * caller cut short a running unload or load loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectionManagerUI : MonoBehaviour{
	/// <summary>
	/// Releases the inspector references to the grid and prefabs when the component is destroyed.
	/// </summary>
	public void OnDestroy(){
		this.BoardsGrid =null;
		this.BoardPrefab=null;
		this.lockprefab=null;
		this.NewCardMenuPrefab=null;
	}
	/// <summary>
	/// Phase of SwitchTextures: its unload and load loops stop as soon as the state changes under
	/// them, for example when PrepareForReload resets it to IDLE.
	/// </summary>
	private enum LoadingState{
		IDLE,
		UNLOADING,
		LOADING
		
	}
	
	[System.NonSerialized]
	[HideInInspector]
	public static bool NeedPastille =false;
	
	public TextAsset CSVFile;
	public GameObject BoardsGrid;
	public GameObject BoardPrefab;
	public GameObject lockprefab;
	public GameObject NewCardMenuPrefab;
	public int SilverPrice=5;
	public int GoldPrice=10;
	public int PlatiniumPrice=25;

	LoadingState m_state;
	GameObject m_collectionPastille ;

	int m_unlockedCount=0;
	/// <summary>
	/// Parsed CSV rows. Row 0 is a header that BuildCollection skips, and every row has at least 13
	/// entries; unfilled entries are null.
	/// </summary>
	string[][] m_cells;
	CollectionManager m_CollectionManager;
	List<Texture>  m_loadedTextures;
	List<CollectionBoard> m_boardNeedTexture;

	/// <summary>
	/// The manager gets its part list and save data before the CSV is parsed, because
	/// BuildCollection asks it for each part's unlock state.
	/// </summary>
	public void Initialise(string data)
	{
		m_CollectionManager=new CollectionManager();
		m_CollectionManager.NeedCardPart= new List<CollectionPart>();
		m_CollectionManager.Initialise(data);
		CreateCellsFromCSV(CSVFile);
		m_loadedTextures=new List<Texture>();
	}
	public void CreateCellsFromCSV (TextAsset CSVFile){
		// Split up lines at each Return ('\n')
		m_cells = null;
		// Only '\n' separates rows. An empty line becomes a row whose part count does not parse,
		// so BuildCollection makes no board for it.
		string[] lines = CSVFile.text.Split( '\n');
		m_cells = new string[lines.Length][];
		for( int i = 0; i < lines.Length; i++ ) {
				// Each row is sized by its column count, with at least the 13 columns BuildCollection reads.
				string[] elements = lines[i].Split( ';');
				m_cells[i] = new string[Mathf.Max(elements.Length, 13)];
				for( int j = 0; j < elements.Length; j++ ) {
					string value = elements[j];
					m_cells[i][j]=value;
			}
		}	
		BuildCollection( );

	}
	
	void BuildCollection( )
	{
		// With no player, the collection is built but not attached to anyone.
		if(GameTools.Player != null)
		{
			GameTools.Player.Collection=m_CollectionManager;
		}
		m_CollectionManager.BuildCollection();
		
		// Each build starts the grid with an empty board list; boards are then appended in CSV row
		// order.
		BoardsGrid.GetComponent<GridCollection>().Containers=new List<CollectionBoard>();
		BoardsGrid.GetComponent<GridCollection>().Manager=this;
		
		// Starts at 1 to skip the header. Columns: 0 ID (also the numeric index and illustration
		// name), 2 category, 3 type, 4 name, 5 title, 6 description, 7 total parts, 8 to 10
		// silver, gold and platinum counts, 12 prefix.
		for( int i = 1; i < m_cells.Length ; i++ ) {
			
			CollectionItem item= new CollectionItem();
			item.ID=m_cells[i][0];
			int.TryParse (item.ID,out item.index);
			item.SetCategoryFromString(m_cells[i][2]);
			item.SetTypeFromString(m_cells[i][3]);
			item.Name=m_cells[i][4];
			item.Title=m_cells[i][5];
			item.Description=m_cells[i][6];
			item.IlluName=item.ID;
			
			int id;

			// Title items register their title text under their numeric ID.
			if (item.CollecType == CollectionType.Title && int.TryParse(item.ID,out id))
			{
				TitlesManager.Instance.SetTitle(id,item.Title);
			}
			
			int partNbr;
			// Rows whose total part count is not a number get no parts, no manager entry and no
			// board.
			if(int.TryParse (m_cells[i][7],out partNbr)){
				
				item.Parts= new List<CollectionPart>();
				int silverPartNumber;
				int goldPartNumber;
				int plaPartNumber;
				
				// Counts that fail to parse become 0.
				int.TryParse (m_cells[i][8],out silverPartNumber);
				int.TryParse (m_cells[i][9],out goldPartNumber);
				int.TryParse (m_cells[i][10],out plaPartNumber);
				string prefix =m_cells[i][12];
				
				
				// The row is dropped when the total disagrees with the counts, e.g. total 6 with
				// counts 3, 2 and 2.
				if(partNbr!=silverPartNumber+goldPartNumber+plaPartNumber)
					continue;
				
				// For WARAWARD rows and premium skins, the silver count creates no silver parts.
				// It is used after the platinum loop to create GDC parts instead.
				if ((prefix!="WARAWARD") && (item.CollecType != CollectionType.Skin_Premium))
				{
					for(int p=0;p<silverPartNumber;p++){
						CollectionPart part = new CollectionPart();
						part.Rarity=CollectionRarity.Silver;
						part.ID=p;
						part.Parent=item;
						// Save state is looked up by the key "ID_partID", e.g. item "17", part 3
						// gives "17_3".
						part.Unlocked=m_CollectionManager.GetPartState (item.ID+"_"+part.ID);
						part.JustUnlocked=m_CollectionManager.IsItemJustUnlocked (item.ID+"_"+part.ID);
						item.Parts.Add(part);
					}
				}
				
				for(int p=0;p<goldPartNumber;p++){
					CollectionPart part = new CollectionPart();
					part.Rarity=CollectionRarity.Gold;
					// Part IDs continue across rarities: with 3 silver and 2 gold, the gold parts
					// are 3 and 4 and platinum starts at 5.
					part.ID=p+silverPartNumber;
					part.Parent=item;
					part.Unlocked=m_CollectionManager.GetPartState (item.ID+"_"+part.ID);
					part.JustUnlocked=m_CollectionManager.IsItemJustUnlocked (item.ID+"_"+part.ID);
					item.Parts.Add(part);
				}
				
				for(int p=0;p<plaPartNumber;p++){
					CollectionPart part = new CollectionPart();
					part.Rarity=CollectionRarity.Platinium;
					part.ID=p+goldPartNumber+silverPartNumber;
					part.Parent=item;
					part.Unlocked=m_CollectionManager.GetPartState (item.ID+"_"+part.ID);
					part.JustUnlocked=m_CollectionManager.IsItemJustUnlocked (item.ID+"_"+part.ID);
					item.Parts.Add(part);
				}
				
				// GDC CENTER PART
				if ((prefix=="WARAWARD") || (item.CollecType == CollectionType.Skin_Premium))
				{
					// GDC parts take IDs 0 to silver count minus one, the same keys that silver
					// parts would have used.
					for(int p=0; p<silverPartNumber; p++){
						CollectionPart part = new CollectionPart();
						part.Rarity=CollectionRarity.GDC;
						part.ID=p;
						part.Parent=item;
						part.Unlocked=m_CollectionManager.GetPartState (item.ID+"_"+part.ID);
						part.JustUnlocked=m_CollectionManager.IsItemJustUnlocked (item.ID+"_"+part.ID);
						item.Parts.Add(part);
					}
				}
				
				
				m_CollectionManager.AddItem(item);
				
				GameObject obj = Instantiate(BoardPrefab) as GameObject;
				// Named after the CSV row, padded to three digits: row 7 gives "item_007".
				obj.name = "item_"+string.Format("{0:d3}",i);
				obj.transform.parent=BoardsGrid.transform;
				
				// Setting the parent keeps the world scale, so the local scale is reset to one.
				obj.transform.localScale=Vector3.one;
				
				

				CollectionBoard board =obj.GetComponent<CollectionBoard>();

                board.SetPrices(SilverPrice, GoldPrice, PlatiniumPrice);
				BoardsGrid.GetComponent<GridCollection>().Containers.Add(board);
				board.Item=item;
				board.LockedPartPrefab=lockprefab;
				board.NewCardMenuPrefab = NewCardMenuPrefab;
				// Called only after Item, prices and prefabs are assigned.
				board.Initialise(this);
				
			}			
		}
		// Asks the grid to lay out again once all boards exist.
		BoardsGrid.GetComponent<UIGrid>().repositionNow=true;
	}
	public void Update(){
		if(m_CollectionManager!=null)
		{
			m_CollectionManager.Update();
		}
	}
	/// <summary>
	/// Queues a board for the next SwitchTextures; the list is created on first use.
	/// </summary>
	public void AskForTexture(CollectionBoard board){
		if(m_boardNeedTexture==null)
			m_boardNeedTexture=new List<CollectionBoard>();
		
		m_boardNeedTexture.Add(board);
		
	}
	/// <summary>
	/// Unloads from last to first and removes each texture after unloading it. It stops after the
	/// first unload unless m_state is UNLOADING, and it also stops if the list has shrunk below the
	/// current index.
	/// </summary>
	public void ClearTextures(){
		for(int i=m_loadedTextures.Count-1; i >-1;i--){
			Resources.UnloadAsset(m_loadedTextures[i]);
			if(m_state!=LoadingState.UNLOADING)
				return;
			if((m_loadedTextures.Count-1) < i){
				return;
			}
			m_loadedTextures.RemoveAt(i);
		}
	}
	public IEnumerator SwitchTextures(){
		StopCoroutine("LoadAllTextures");
		
		// Marks the unload phase; the loop gives up if another caller changes the state meanwhile.
		m_state=LoadingState.UNLOADING;
		for(int i=m_loadedTextures.Count-1; i >-1;i--){
			Resources.UnloadAsset(m_loadedTextures[i]);
			if(m_state!=LoadingState.UNLOADING)
				yield break;
			if((m_loadedTextures.Count-1) < i){
				yield break;
			}
			m_loadedTextures.RemoveAt(i);
		}
		// After a short pause, unused assets are released before new illustrations load.
		yield return new WaitForSeconds(0.1f);
		Resources.UnloadUnusedAssets();
		m_state=LoadingState.IDLE;
		m_loadedTextures.Clear();
		m_state=LoadingState.LOADING;
		// LOAD INGAME ILLUS
		if(m_boardNeedTexture.Count==0)
			yield break;
		
		m_loadedTextures =new List<Texture>();
		// Loads each queued board's "Illus/Illus_" + IlluName in turn, waiting on each request. A
		// missing asset is logged and skipped.
		for(int i=0; i<m_boardNeedTexture.Count;i++){
			CollectionBoard board=m_boardNeedTexture[i];
			ResourceRequest req=Resources.LoadAsync("Illus/Illus_"+board.Item.IlluName);
			yield return req;
			
			Texture tmp = req.asset as Texture;
			
			
			if(req.asset==null){
				Debug.LogError ("can't load texture Illus/Illus_"+board.Item.IlluName);
				continue;
			}
			else
			{
				m_loadedTextures.Add(tmp);
			}
			
			// Stops loading if the state changed during the wait, e.g. after PrepareForReload.
			if(m_state!=LoadingState.LOADING)
				yield break;
			
			if((m_boardNeedTexture.Count-1) < i){
				break;
			}
		}
		// Textures are matched to boards by asset name, so a board gets its illustration only if a
		// loaded texture is named "Illus_" + IlluName.
		for(int i=0; i<m_boardNeedTexture.Count;i++){
			CollectionBoard board=m_boardNeedTexture[i];
			string tofind = "Illus_"+board.Item.IlluName;
			
			foreach(Texture tex in m_loadedTextures){
				if(tex !=null && tex.name ==tofind )
					board.SetIllu(tex);
			}
		}
		
		yield return new WaitForSeconds(0.2f);
		m_state=LoadingState.IDLE;
		// Empties the queue, so boards must ask again before the next switch.
		m_boardNeedTexture.Clear();
	}
	/// <summary>
	/// Resets the queue and sets IDLE, which makes a running SwitchTextures stop at its next state
	/// check.
	/// </summary>
	public void PrepareForReload()
	{
		if(m_boardNeedTexture != null)
		{
			m_boardNeedTexture.Clear();	
		}
		
		m_state = LoadingState.IDLE;
	}
	
}
