/*
 * Simulates six colours competing for the tiles of a hex grid held by a TilesManager. BuildWarArea
 * whitens the grid, seeds each colour at its ColorOrigin tile and grows it round-robin toward
 * per-colour targets in colorDomination, queuing any tile a colour could not place in MissTile.
 * Simulated matches collect pending gains and losses in colorDominationUpgrade, and UpgradeBoard
 * applies them by freeing tiles from losers and queuing gains. The pushTilesV3 coroutine then
 * settles each queued debt by taking a free neighbour or stealing a weakly held enemy tile, which
 * passes the debt on to the robbed colour. ColorsArea, FreeTiles and the tile colours must stay in
 * step, and ManagerCopy and ManagerSave are matched to Manager tile by tile.
 */
using System.Collections.Generic;
using UnityEngine;
[ExecuteInEditMode]
public class ColorWarTester : MonoBehaviour
{
	/// <summary>
	/// Seconds until the next automatic round while playing; it stays negative after a round fires
	/// until pushTilesV3 sets it back to 10 at the end of its push.
	/// </summary>
	private float PlayTimer = 1f;

	public int LoopsCount = 2;
	/// <summary>
	/// Upper bound on iterations of the pushTilesV3 loop, each settling at most one queued tile.
	/// </summary>
	public int loopFreeTile = 6;

	public TilesManager Manager;

	/// <summary>
	/// Mirror grid whose tile colours RefreshManagers copies from Manager by index, so it needs at
	/// least as many tiles in the same order.
	/// </summary>
	public TilesManager ManagerCopy;
	/// <summary>
	/// Colour snapshot taken by SaveManager before each UpgradeBoard and restored by Back.
	/// </summary>
	public TilesManager ManagerSave;

	/// <summary>
	/// Target tile count per colour index, always rebuilt with six entries.
	/// </summary>
	public List<int> colorDomination;

	/// <summary>
	/// Tie-breaker for GetNearestClearCell when two cells are equally far from a colour's origin.
	/// </summary>
	public Vector2 MapCenter;

	

	/// <summary>
	/// Seed position of each of the six colours; FindTileToFreed and findStealableTile never take a
	/// tile at these positions.
	/// </summary>
	public List<Vector2> ColorOrigin;

	/// <summary>
	/// Inspector triggers: reset makes BuildWarArea rerun Start first, RandomColors makes Update
	/// redistribute the targets randomly; each is cleared once handled.
	/// </summary>
	public bool reset, RandomColors;

	public bool Rebuild;

	public int FillingPercent;

	public bool GetContinue;

	/// <summary>
	/// Queue of colour indices, each entry owed one tile; pushTilesV3 always serves the head entry.
	/// </summary>
	private List<int> MissTile;

	public List<Color> Colors;

	private List<Vector2> neighbourhood;

	/// <summary>
	/// Tiles currently held by each colour, indexed like colorDomination; entries are Manager's own
	/// tiles.
	/// </summary>
	private List<List<TileParameter>> ColorsArea;

	/// <summary>
	/// Unowned tiles; GetNearestClearCell only picks cells still in this list.
	/// </summary>
	private List<TileParameter> FreeTiles;

	/// <summary>
	/// Tiles stolen during the current push; findStealableTile weighs them at 10.
	/// </summary>
	private List<TileParameter> AlreadyTokenTiles;

	private bool m_playing;
	
	/// <summary>
	/// Pending per-colour change from simulated matches, summing to zero; UpgradeBoard applies it
	/// and then clears it.
	/// </summary>
	private List<int> colorDominationUpgrade;

	public void Start()
	{
		// The six targets of 18 only size the list; SetDefaultMap overwrites them at once and
		// builds the map.
		if(ManagerCopy!=null)
			ManagerCopy.gameObject.SetActive(true);

		ResetNeightbourhood();

		colorDomination = new List<int>();

		

		for (var i = 0;i<6;i++)
			colorDomination.Add(18);
			
		Colors = new List<Color>();

		for (int i =0;i<6;i++){
			Colors.Add(ColorTool.GetColorFromIndex(i));
			
		}

		SetDefaultMap();

	}
	void ResetNeightbourhood(){
				// Axial hex offsets in rotational order around a tile; UseForContinousForms relies
				// on that order to read the ring of neighbours as a cycle.
				neighbourhood = new List<Vector2>();
		neighbourhood.Add(new Vector2(1, 0));
		neighbourhood.Add(new Vector2(0, 1));
		neighbourhood.Add(new Vector2(-1, 1));
		neighbourhood.Add(new Vector2(-1, 0));
		neighbourhood.Add(new Vector2(0, -1));
		neighbourhood.Add(new Vector2(1, -1));

	}

	/// <summary>
	/// Each tile except the six origins goes to a uniformly random colour, so the targets sum to
	/// the tile count minus six.
	/// </summary>
	public void FillWithRandomValue()
	{
		for (var i = 0;i<6;i++)
			colorDomination[i] = 0;

		RandomColors=false;
		for (int i = 0; i < Manager.m_tiles.Count-6; i++){
			colorDomination[(int)( Random.value*6)]++;
			}

		BuildWarArea();
	}
	 /// <summary>
	 /// Round-robin split of the non-origin tiles: with 100 tiles, 94 are dealt, so colours 0 to 3
	 /// get 16 and colours 4 and 5 get 15.
	 /// </summary>
	 public void SetDefaultMap()
	{
			
		for (var i = 0;i<6;i++)
			colorDomination[i] = 0;

		RandomColors=false;
		for (int i = 0; i < Manager.m_tiles.Count-6; i++){
			colorDomination[i%6]++;
			}

		BuildWarArea();
	}
	public void WinChange(){
		UIPopupList PopW = GameObject.Find("winPop").GetComponent<UIPopupList>();

		if(PopW!=null){
			ChangeColorPopup(PopW);
		}
			
	}
	public void LooseChange(){
		UIPopupList PopL = GameObject.Find("LoosePop").GetComponent<UIPopupList>();
			
			if(PopL!=null){
				ChangeColorPopup(PopL);
			}
	}
	void ChangeColorPopup(UIPopupList popup){
			
			// A value that does not parse leaves inde at 0, so the labels take colour 0.
			int inde=0;
			int.TryParse(popup.value,out inde);
			
			UILabel[] labels = popup.GetComponentsInChildren<UILabel>();

			foreach(UILabel label in labels){
				label.color = ColorTool.GetColorFromIndex(inde);
			}
	}
	/// <summary>
	/// Reads the match count and the winning and losing colour indices from three named popups and
	/// records one result as pending; no tile moves until Tick.
	/// </summary>
	public void SimulateMatch(){
		var UIPopW = GameObject.Find("LoosePop").GetComponent<UIPopupList>();
		var UIPop = GameObject.Find("winPop").GetComponent<UIPopupList>();
		int MatchNb = 0;
		int indexW = 0;
		int indexL = 0;
		int.TryParse(GameObject.Find("MatchPop").GetComponent<UIPopupList>().value,out MatchNb);
		int.TryParse(UIPopW.value,out indexL);
		int.TryParse(UIPop.value,out indexW);

		ApplySimulation(indexW,indexL,MatchNb);

	}

	/// <summary>
	/// Each colour wins 0 to 14 matches against a random colour, which may be itself and then
	/// cancels out.
	/// </summary>
	void SimulateWar(){


			for(int i =0;i<6;i++){
				int OldIndex = (int)(Random.value*6);
				int winNb = (int)(Random.value*15);
				ApplySimulation(i,OldIndex,winNb);
			}

	}
	 /// <summary>
	 /// Rebuilds the map, then takes the colours in random order and strips up to 0, 2, 4, 6, 8 and
	 /// 10 tiles from them in turn, with no enemy neighbour required; stripped tiles get alpha 0
	 /// and leave their area but are not put back in FreeTiles.
	 /// </summary>
	 public void SimulateWorldFilling (){
		BuildWarArea();
		
		var CloneList = new List<int>();
		int tempInt;
			// Rejection sampling builds a permutation of 0 to 5.
			for(int i = 0;i<6;i++){
				
				tempInt =(int)(Random.value*6);
			while(CloneList.Contains(tempInt))
				tempInt =(int)(Random.value*6);

				CloneList.Add(tempInt);

			}

			int LoopCount = 0;

					for(int j = 0;j<6;j++){
						for(int k =0;k<LoopCount*2;k++){//2 Points;

							TileParameter tileToclear = FindTileToFreed(CloneList[j],false);
							if(tileToclear==null)
								break;
					

								ColorsArea[CloneList[j]].Remove(tileToclear);
								tileToclear.m_color.a = 0;
								
								
						}
							LoopCount ++;
					}

				RefreshManagers();
	}

	void ApplySimulation(int winIndex,int looseIndex,int matchCount){
		// The list is rebuilt with zeros when absent or after UpgradeBoard cleared it.
		if(colorDominationUpgrade==null || colorDominationUpgrade.Count!=colorDomination.Count){
			colorDominationUpgrade = new List<int>();
			for(int i =0;i<colorDomination.Count;i++){
				colorDominationUpgrade.Add(0);
			}
		}
				// The loss is capped at what the loser holds once its pending change counts:
				// holding 10 with -4 pending and matchCount 8 gives min(8, 6) = 6, leaving -10 on
				// the loser and +6 on the winner.
				matchCount = Mathf.Min(matchCount,colorDomination[looseIndex]+colorDominationUpgrade[looseIndex]);
				
				colorDominationUpgrade[looseIndex] -= matchCount;
				colorDominationUpgrade[winIndex] += matchCount;
	}
	public void Tick()
	{
		UpgradeBoard();
	}

	public void Update()
	{
		if (this.m_playing && PlayTimer >= 0.0f)
		{
			PlayTimer -= Time.deltaTime;
			// The round fires once as the timer crosses zero; later frames skip it until
			// pushTilesV3 resets the timer.
			if (PlayTimer < 0.0f)
			{
				SimulateWar();
				Tick();
			}
		}
		if (this.GetContinue)
		{
			this.isUsedForContinousForm();
		}
		this.GetContinue = false;
		if (this.RandomColors)
		{
			this.FillWithRandomValue();
		}
		if (this.Rebuild)
		{
			this.BuildWarArea();
		}
		this.Rebuild = false;
	}
	void UpgradeBoard(){
		// The snapshot comes first so that Back can undo this upgrade.
		SaveManager();
		FreeTiles.Clear();
		AlreadyTokenTiles.Clear();
		// After a previous upgrade the pending list is empty, so with no new match simulated
		// nothing is applied.
		if (this.colorDominationUpgrade.Count != this.colorDomination.Count)
		{
			return;
		}
		for (int i = 0; i < 6; i++)
		{
			int num = this.colorDominationUpgrade[i];
			if (num > 0)
			{
				for (int j = 0; j < num; j++)
				{
					this.MissTile.Add(i);
				}
			}
			else
			{
				// For a loss of 3 this runs k = -3, -2, -1, whitening up to three tiles chosen by
				// FindTileToFreed.
				for (int k = num; k < 0; k++)
				{
						TileParameter tileToclear = this.FindTileToFreed(i,true);
						if(tileToclear!=null)
						{
					
								FreeTiles.Add(tileToclear);
								tileToclear.m_color = Color.white;
								this.ColorsArea[i].Remove(tileToclear);
						}
				}
			}

			// Targets take the pending change here; the gains are placed on the board later by the
			// push.
			this.colorDomination[i] += this.colorDominationUpgrade[i];;
		}

		Manager.Refresh();
		// Clearing makes the next ApplySimulation rebuild the list with zeros.
		this.colorDominationUpgrade.Clear();

	// The push starts two seconds later, so the whitened tiles show first.
	StartCoroutine(WaitBeforPush(2));
	}

 /// <summary>
 /// Picks which of a colour's tiles to give up: it skips origins, requires a neighbour of another
 /// colour unless NeedValidNeighbour is false, and prefers the fewest same-colour neighbours. A
 /// tile linking separate runs of its colour weighs int.MaxValue, so it is taken only when nothing
 /// else qualifies. Ties keep the first tile scanned, which is the one added to the area most
 /// recently.
 /// </summary>
 TileParameter FindTileToFreed(int myColorIndex,bool NeedValidNeighbour=true){
		TileParameter tileTofreed = null;

		int localStealableTileWeight = 0;
					for(int i = ColorsArea[myColorIndex].Count-1; i>-1;i--){
						TileParameter currentTile = ColorsArea[myColorIndex][i];

						//Protect origin
						if(ColorOrigin.Contains(currentTile.m_Position))
							continue;

						//Calculate _Continous form_
						bool compute =false;
						bool isValid =false;
						int neightbourCount =0;

					 compute = UseForContinousForms(myColorIndex,currentTile.m_Position,ref neightbourCount);
					 
						
						for(int l = 0; l<neighbourhood.Count; l++){
							Vector2 NeighbourP = neighbourhood[l];
							TileParameter SuroundingTile = Manager.GetTileOnGrid(currentTile.m_Position+NeighbourP);
							int SuroundingInt = GetTileColorIndex(SuroundingTile);
							
									if(SuroundingInt!=myColorIndex)
									{
										// -2 marks a position off the grid, which does not count
										// as a rival neighbour.
										if(SuroundingInt!=-2)
										{
										isValid =true;//at least one valide tile, win!
										}
									}
						}

						if(compute)
							neightbourCount = int.MaxValue;


						if(NeedValidNeighbour==false)
							isValid = true;


						if(isValid){
							if(tileTofreed==null || neightbourCount<localStealableTileWeight){
									tileTofreed = currentTile;
									localStealableTileWeight = neightbourCount;
								}

						}
						}

						return tileTofreed;
	}

	public void isUsedForContinousForm(){
		TileParameter tileTofreed = Manager.m_selectedTile[0];	
			int count =0;

	}

	/// <summary>
	/// Returns true when the colour's neighbours around the position form two or more separate
	/// runs, so the tile links parts of that colour. Changes are counted around the ring, with k =
	/// 6 comparing the last entry back to the first: T,F,T,F,F,F gives four and returns true,
	/// T,T,F,F,F,F gives two and returns false. neightbourCount receives the same-colour neighbour
	/// count.
	/// </summary>
	bool UseForContinousForms(int colorIndex,Vector2 tilePosition,ref int neightbourCount){
		neightbourCount = 0;
						List<bool> continousList = new List<bool>();
						for(int l = 0; l<neighbourhood.Count; l++){
							if(colorIndex == GetTileColorIndex(Manager.GetTileOnGrid(tilePosition+neighbourhood[l])))
							{
								neightbourCount ++;
								continousList.Add(true);
							}
							else
								continousList.Add(false);
						}

						if(neightbourCount<2)
							return false;

						// based on form continous
						int countDifference =0;
						bool LastTruth = continousList[0];

						for(int k =0;k<continousList.Count+1;k++){
							if(! (continousList[k%6]==LastTruth)){
								countDifference ++;
							}
							LastTruth = continousList[k%6];
						}

						if(countDifference>2)
							return true;

			return false;

	}
	IEnumerator<object> WaitBeforPush(float WaitTime){

		yield return new WaitForSeconds(WaitTime);

		// StartCoroutine runs pushTilesV3 up to its first wait, so the refresh right after shows
		// the board before any tile is pushed.
		StartCoroutine(pushTilesV3(0.0f));
		RefreshManagers();
	}

	public void Play()
	{
		this.m_playing = !this.m_playing;
		GameObject.Find("PlayLbl").GetComponent<UILabel>().text = (!this.m_playing) ? "play" : "pause";
	}

	public void BuildWarArea()
	{
		// reset is cleared before Start, whose SetDefaultMap calls BuildWarArea again; that nested
		// call builds the map, and this call then rebuilds it once more.
		ResetNeightbourhood();
		this.FillingPercent = Mathf.Clamp(this.FillingPercent, 0, 100);
		if (this.reset)
		{
			this.reset = false;
			this.Start();
		}
		this.reset = false;
		this.PreparreGridFilling();
		this.FillGrid();
		StartCoroutine(pushTilesV3(0));
		RefreshManagers();
	}

	/// <summary>
	/// pushTilesV3 passes false while stepping, so the copy only updates when a push ends.
	/// </summary>
	void RefreshManagers(bool refreshCopyTo = true){
		Manager.Refresh();

		if(refreshCopyTo==false || ManagerCopy ==null)
			return;

		
		for (int i = 0; i < Manager.m_tiles.Count; i++)
		{
			ManagerCopy.m_tiles[i].m_color = Manager.m_tiles[i].m_color;
				
		}
		ManagerCopy.Refresh();
	}
	void SaveManager(){
		for (int i = 0; i < Manager.m_tiles.Count; i++)
		{
			ManagerSave.m_tiles[i].m_color = Manager.m_tiles[i].m_color;
		}
	}
	 /// <summary>
	 /// Restores the SaveManager snapshot, recounting colorDomination from it and moving each tile
	 /// between ColorsArea lists so the areas match the restored colours.
	 /// </summary>
	 public void Back()
	{
		this.colorDomination.Clear();

		for (int i = 0; i < 6; i++)
		{
			this.colorDomination.Add(0);
		}

		for (int j = 0; j < this.ManagerSave.m_tiles.Count; j++)
		{
			//refresh colorArea
			int tileIndex = GetTileColorIndex(Manager.m_tiles[j]);
			int tileSaveIndex = GetTileColorIndex(ManagerSave.m_tiles[j]);

			if (tileIndex >= 0)
				this.ColorsArea[tileIndex].Remove(Manager.m_tiles[j]);
			if (tileSaveIndex >= 0)
				this.ColorsArea[tileSaveIndex].Add(Manager.m_tiles[j]);
			
			this.Manager.m_tiles[j].m_color = this.ManagerSave.m_tiles[j].m_color;

			if (tileSaveIndex >= 0)
				this.colorDomination[tileSaveIndex]++;
		}

		 RefreshManagers();
	}


	/// <summary>
	/// Settles queued debts at one per iteration. The head colour either claims a free neighbour
	/// inside findStealableTile or steals the lowest-weight enemy tile touching its area; the
	/// robbed colour is then queued, so the debt travels outward until some colour reaches a white
	/// tile. An iteration that finds nothing still uses up the budget.
	/// </summary>
	IEnumerator<object> pushTilesV3(float WaitTime)
	{
		int totalLoop = loopFreeTile;
		AlreadyTokenTiles.Clear();
		yield return new WaitForSeconds(0.1f);

		while (MissTile.Count > 0 && totalLoop > 0){

				if (WaitTime > 0)
					yield return new WaitForSeconds(WaitTime);

				totalLoop--;
				
				// findStealableTile reads only the first entry of this order.
				List<int> OrderedWinIndex = new List<int>(); 
				OrderedWinIndex.Add(MissTile[0]);
		
						OrderedWinIndex.Add((MissTile[0]+1)%6);
						OrderedWinIndex.Add((MissTile[0]+2)%6);
						OrderedWinIndex.Add((MissTile[0]+3)%6);
						OrderedWinIndex.Add((MissTile[0]+4)%6);
						OrderedWinIndex.Add((MissTile[0]+5)%6);
						TileParameter tileToReset = null;
						int localStealableTileWeight = 6;

						bool scanSucces = findStealableTile(OrderedWinIndex,ref tileToReset,ref localStealableTileWeight);

						
						if(scanSucces && tileToReset!=null){
								// The old colour index is read before recolouring, both to leave
								// its area and to queue that colour as owed.
								ColorsArea[GetTileColorIndex(tileToReset)].Remove(tileToReset);
								AlreadyTokenTiles.Add(tileToReset);
		
								MissTile.Add(GetTileColorIndex(tileToReset));
								tileToReset.m_color = ColorTool.GetColorFromIndex(MissTile[0]);
									ColorsArea[MissTile[0]].Add(tileToReset);
									MissTile.RemoveAt(0);
						}

					RefreshManagers(false);

		}

			yield return new WaitForSeconds(0.1f);	
					// Restarts the ten-second countdown to the next automatic round.
					PlayTimer = 10f;

					RefreshManagers();
	}

		 /// <summary>
		 /// A white neighbour is claimed at once and the head debt dropped, returning false, which
		 /// also ends the foreach over the list AddTileToList just grew. Otherwise each enemy
		 /// neighbour is weighed, lowest preferred and the first found winning ties: its
		 /// same-colour neighbour count, int.MaxValue once five of its surroundings are off-grid or
		 /// the head colour, 1000 if it links runs of its colour, and 10 if already stolen this
		 /// push, each later rule replacing the earlier.
		 /// </summary>
		 bool findStealableTile(List<int> DominationOrder,ref TileParameter StealableTile, ref int StealableTileWeight){

		 foreach(TileParameter tile in ColorsArea[MissTile[0]]){

						int myColorIndex = MissTile[0];

						//check is there is an are above tile on this area.
						foreach(Vector2 v in neighbourhood){
							TileParameter neighbour = Manager.GetTileOnGrid(tile.m_Position+v);

							if(neighbour==null)
								continue;

							if(ColorOrigin.Contains(tile.m_Position+v))
								continue;
							
							int color = GetTileColorIndex(neighbour);

							if(neighbour.m_color == Color.white)
							{
								AddTileToList(myColorIndex,neighbour);
								MissTile.RemoveAt(0);
								return false;
							}



							if( color<0 || color == myColorIndex){
								continue; //can;not steal it or it's ourColor;
								}

							int localSuroundingCount =0;
							int localStealableTileWeight =0;
							bool compute = UseForContinousForms(color,tile.m_Position+v,ref localSuroundingCount);

							

								//Tile can be steal.
								for(int l = 0; l<neighbourhood.Count; l++){
											Vector2 NeighbourP = neighbourhood[l];
											TileParameter suroundingTile = Manager.GetTileOnGrid(neighbour.m_Position+NeighbourP);

													if(suroundingTile==null){
													//origin area
														IncreaseSuroundingCount(ref localStealableTileWeight,ref localSuroundingCount);
														continue;

														}	
											int SuroundingInt = ColorTool.GetColorIndex(suroundingTile.m_color); 

											//Colors
													if(SuroundingInt == DominationOrder[0]){
														IncreaseSuroundingCount(ref localStealableTileWeight,ref localSuroundingCount);
													}
							}

							if(compute)
								localSuroundingCount = 1000;

							if(AlreadyTokenTiles.Contains(neighbour))
									localSuroundingCount = 10;

							if(StealableTile==null || localSuroundingCount<StealableTileWeight)
							{
									StealableTile = neighbour;
									StealableTileWeight = localSuroundingCount;
								
							}
						}
					}
					return true;
	}

	/// <summary>
	/// Position of colorIndex among the first six entries of dominationOrder; an absent colour
	/// gives 1.
	/// </summary>
	int GetDominationIndex(int colorIndex,List<int> dominationOrder){
		for(int d = 0; d<6;d++){
		if(colorIndex==dominationOrder[d])
			return d;
		}

		return 1;

	}
		/// <summary>
		/// -2 marks no tile at that position, set apart from ColorTool's own indices.
		/// </summary>
		int GetTileColorIndex(TileParameter tile){
		
			if(tile==null)
				return -2;
			return ColorTool.GetColorIndex(tile.m_color); 

		}
		/// <summary>
		/// The first argument counts up; when it reaches exactly 5 the second becomes int.MaxValue,
		/// and findStealableTile passes its counter first and its weight second.
		/// </summary>
		void IncreaseSuroundingCount(ref int localSuroundingCount,ref int localStealableTileWeight){
			localSuroundingCount++;
			
			if(localSuroundingCount==5)
				localStealableTileWeight = int.MaxValue;
		}
	/// <summary>
	/// Whitens every tile, marks all of them free and seeds each area with its origin tile, so
	/// ColorOrigin needs six positions on the grid.
	/// </summary>
	private void PreparreGridFilling()
	{

		AlreadyTokenTiles = new List<TileParameter>();
		FreeTiles = new List<TileParameter>();
		FreeTiles.AddRange(Manager.m_tiles);

		foreach (var current in Manager.m_tiles)
		{
			current.m_color = Color.white;
		}
		ColorsArea = new List<List<TileParameter>>();

		for (var i = 0; i < 6; i++)
		{
			ColorsArea.Add(new List<TileParameter>());

			AddTileToList(i,Manager.GetTileOnGrid(ColorOrigin[i]));
		}
		
	}

	/// <summary>
	/// Grows colours round-robin toward the targets scaled by FillingPercent, one tile per colour
	/// per pass: a target of 15 at 50 percent becomes 7. A colour with no free cell next to it is
	/// queued in MissTile for the push. Passes end when every quota runs out or after LoopsCount
	/// passes; a quota that starts at 0 never counts, so then only LoopsCount ends the loop.
	/// </summary>
	private void FillGrid()
	{
		MissTile = new List<int>();
	
		int CustomCount = 0;
		int CurrentColor = 0;
		var cloneDomination = new List<int>();

		cloneDomination.AddRange(colorDomination);
		for (var i = 0; i < 6; i++)
		{
			cloneDomination[i] = (int)(cloneDomination[i] * FillingPercent / 100f);
		}

		int coloridx = 0;
		int loopCount = this.LoopsCount;

		while (coloridx < 6 && loopCount > 0)
		{
			loopCount--;

			for (var i = 0; i < 6; i++)
			{
				CurrentColor = i;

				int remainToInsert = cloneDomination[CurrentColor];

				if (remainToInsert <= 0)
					continue;

				cloneDomination[CurrentColor]--;

				if (cloneDomination[CurrentColor] == 0)
				{
					coloridx++;
				}

				TileParameter toInsert = GetNearestClearCell(ColorOrigin[CurrentColor],CurrentColor);
				if (toInsert != null)
				{
					AddTileToList(CurrentColor, toInsert);
				}
				else
				{
					//she is dead take off the board
					MissTile.Add(CurrentColor);
				}
			}
		}
	}
	 	
	void AddTileToList(int colorIndex,TileParameter nearest){
					nearest.m_color = ColorTool.GetColorFromIndex(colorIndex);
					ColorsArea[colorIndex].Add(nearest);
					FreeTiles.Remove(nearest);

	}
	/// <summary>
	/// Scans the area from its newest tile and returns as soon as one area tile has a free white
	/// neighbour, choosing among those neighbours the one nearest center, then nearest MapCenter;
	/// other border cells are not compared. Returns null when no area tile touches a free cell.
	/// </summary>
	private TileParameter GetNearestClearCell(Vector2 center,int CurrentColor)
	{
		TileParameter nearest = null;

		for (int x = ColorsArea[CurrentColor].Count-1; x>-1; x--){
			var tile = ColorsArea[CurrentColor][x];
					for (int i = 0; i < neighbourhood.Count; i++)
					{
						Vector2 v = neighbourhood[i];
						TileParameter neighbor = Manager.GetTileOnGrid(tile.m_Position+v);

						if (neighbor == null)
							continue;

						if (!FreeTiles.Contains(neighbor))
							continue;
						
						if(neighbor.m_color != Color.white)
							continue;

						if (nearest == null || GetDistance(neighbor.m_Position,center) < GetDistance(nearest.m_Position,center))
						{
							nearest = neighbor;
							continue;
						}
						
						if(GetDistance(neighbor.m_Position,center) == GetDistance (nearest.m_Position,center))
						{
							if(GetDistance(neighbor.m_Position,MapCenter)<GetDistance(nearest.m_Position,MapCenter)){
										nearest = neighbor;
							}
						}
					}

						if (nearest != null)
							return nearest;
					}

		return nearest;
	}

	/// <summary>
	/// White neighbours of the colour's area; a cell touching several area tiles appears once for
	/// each of them.
	/// </summary>
	private List<TileParameter> Getneighbors(int colorIndex)
	{
		var list = new List<TileParameter>();

		foreach (var tile in ColorsArea[colorIndex])
		{
			foreach (var v in neighbourhood)
			{
				TileParameter neighbor = Manager.GetTileOnGrid(tile.m_Position + v);

				if (neighbor == null)
					continue;

				if (neighbor.m_color != Color.white)
					continue;

				list.Add(neighbor);
			}
		}

		return list;
	}
	/// <summary>
	/// Squared length of the offset in a 60-degree axial basis, truncated to int: each
	/// neighbourhood offset gives 1 and (1,1) gives 1 + 1 + 1 = 3.
	/// </summary>
	float GetDistance(Vector2 v1, Vector2 v2)
	{
		var sub = v2 - v1;
		var mod = sub.x * sub.x + sub.y * sub.y + sub.x * sub.y;

		return (int)mod;
	}
	


	public void LateUpdate()
	{
	}
}
