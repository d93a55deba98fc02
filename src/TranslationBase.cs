using UnityEngine;
using System.Collections.Generic;
using System;
/// <summary>
/// this class is use to retrieve the trad of a string from a specified language
/// </summary>
public class TranslationBase : MonoBehaviour 
{
	/// <summary>
	///singleton
	/// </summary>
	private static TranslationBase m_instance;
	/// <summary>
	///singleton Getter
	/// </summary>
	public static TranslationBase Instance 
	{
		get{return m_instance;}
	}

	//-------------Current Version--------------
	public string FilePath;
	[SerializeField]
	public List<Encyclopedia> Encyclopedias = null;

	public Encyclopedia current = null;
	public Encyclopedia previous = null;

	public string[] LangageUsed = {"FR" , "EN" , "IT" , "SP" , "GE" , "CH" , "JP" , "RU", "PT"};



	#region methods----------------------------------

	/// <summary>
	/// set the singleton, delete the previous when we come back to menu and init the translaytion
	/// </summary>
	public void Awake()
	{
		// Every copy carries the LocalisationPrefab tag, so after a scene reload the newer copy
		// destroys itself and the first one stays the singleton.
		GameObject[] trad = GameObject.FindGameObjectsWithTag("LocalisationPrefab");
		if(trad.Length > 1)
		{
			Destroy(gameObject);
			return ;
		}
		m_instance = this;
		DontDestroyOnLoad(gameObject);
		
		// On first launch the saved key is empty and the lookup falls back through
		// GetEncyclopedia.
		ChangeLangage(PlayerPrefs.GetString("Lang"));

		previous = current;
	}

	//this method is use for doing thing when you load a new scene
	private void OnLevelWasLoaded(int levelID)
	{}


	public void NotifyLabelLangageChanged()
	{
		// The labels take their texts from the language file named after the encyclopedia.
		Localization.instance.currentLanguage = current.Langage;
	}

	public void ChangeLangage(string extention)
	{
		//stocke l'encyclopédie en cours puis change
		previous = current;
		current = GetEncyclopedia(extention);

		NotifyLabelLangageChanged();
	}

	public string GetTranslationFor(string txtToTranslate)
	{
		return current.GetTranslationFor(txtToTranslate);
	}

	public Encyclopedia GetEncyclopedia(string lang)
	{
		// Language codes match case-insensitively; an unknown code retries with the shop language.
		foreach( Encyclopedia encyclopdeliatrad in Encyclopedias)
		{
			//if we found the right language
			if(string.Compare(lang, encyclopdeliatrad.Langage, true) == 0)
				return encyclopdeliatrad; //return the trad


		}
		// English is the last fallback; if missing, the first encyclopedia is used, and an empty
		// list throws.
		if(string.Compare(lang, "EN", true) == 0)
		{
			Debug.LogError("Translation must have an English Version");
			return Encyclopedias[0];
		}
		else 
		{
			// The shop language code is tried once; when it has no encyclopedia either, EN is.
			return GetEncyclopedia( string.Compare(lang, GameTools.GetLangExtensionShop (), true) == 0 ? "EN" : GameTools.GetLangExtensionShop () );
		}
	}

	public void AddEncyclopedia(string extention)
	{
		Encyclopedias.Add(new Encyclopedia(extention));
	}

	public void RenamePage(string oldName, string pageName)
	{
		foreach(Encyclopedia trad in Encyclopedias)
		{
			trad.RenamePage(oldName, pageName);
		}

	}


	public void CheckValidity()
	{
		if (Encyclopedias == null)
		{
			Encyclopedias = new List<Encyclopedia>();
		}
	}

	#endregion

}

[Serializable]
public class Encyclopedia
{
	public string Langage;
	
	public List<EncyclopediaPages> Pages;
	
	public Encyclopedia(string extention)
	{
		Langage = extention;
		
		Pages = new List<EncyclopediaPages>();
	}
	
	#region methods----------------------------------


	/// <summary>
	/// A page result equal to the key means no match, so a translation identical to its key also
	/// falls through to later pages.
	/// </summary>
	public string GetTranslationFor(string txtToTranslate)
	{
		foreach (EncyclopediaPages page in Pages)
		{
			string txt = page.GetTranslationFor(txtToTranslate);
			if(txt != txtToTranslate)
			{ return txt ; }

		}

		return txtToTranslate;
	}

	/// <summary>
	/// Reverse lookup from translated text to key; the first page and definition that match win,
	/// and an unknown text comes back unchanged.
	/// </summary>
	public string GetKeyFromText(string TranslatedTxt)
	{
		foreach (EncyclopediaPages pageName in Pages)
		{
			string txt = pageName.GetKeyFromText(TranslatedTxt);
			if(txt != TranslatedTxt)
			{ return txt ; }
		}

		return TranslatedTxt;
		
	}
	
	
	public EncyclopediaPages GetPage(string name)
	{
		foreach(EncyclopediaPages page in Pages)
		{
			if(page.PageName == name)
				return page ; 
		}
		
		return null;
	}
	
	public void RenamePage(string oldName, string pageName)
	{
		foreach(EncyclopediaPages page in Pages)
		{
			if(page.PageName == oldName)
				page.PageName = pageName;
		}
	}
	
	#endregion
}

[Serializable]
public class EncyclopediaPages
{
	public string	PageName;
	public List<Definition> Translation;
	
	public EncyclopediaPages(string name)
	{
		PageName = name;
		
		Translation = new List<Definition>();
		
	}
	
	
	#region methods----------------------------------

	
	public void Add(Definition newDef)
	{
		Definition def = newDef;
		
		Translation.Add(def);
	}

	public string GetTranslationFor(string txtToTranslate)
	{
		
		foreach(Definition nameDef in Translation)
		{
			if(nameDef.Key == txtToTranslate)
				return nameDef.Trad;
			
		}
		return txtToTranslate;
	}

	public string GetKeyFromText(string translatedTxt)
	{
		
		foreach(Definition nameDef in Translation)
		{
			if(nameDef.Trad == translatedTxt)
				return nameDef.Key;
			
		}
		return translatedTxt;
		
	}

	#endregion 
	
	private int m_deleteCount = 0 ; 
	public int tryToDelete {get{return m_deleteCount;} set{m_deleteCount = value;}}
}

[Serializable]
public class Definition
{

	public string Key ; 
	public string Trad ; 
	public string Description ;  
	public DateTime Date ; 

	public bool forceChange = false;

	public Definition()
	{
		Key = "not set";
		Trad = "not set";
		Description = "not set";
	}

	public Definition(string clef , string trad , string desc , string date)
	{
		Key = clef ; 
		Trad = trad ;
		Description = desc;
		Date = GameTools.ParseDate(date);
	}
}
