/*
 * Singleton that parses each language's XML TextAsset into a key-to-text dictionary on Awake and
 * serves localized strings to the game. TEXT(ID) reads from the language picked by SetLanguage, so
 * SetLanguage must run first; until then currentLanguage is null. Start on the surviving instance
 * spawns the chooseLanguage prefab.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class LANG : MonoBehaviour 
{
	public enum BEHAVIOR
	{
		langDefInInspector,
		langTakenFromDeviceSettings,
		langChosenByUser
	}
	
	/// <summary>
	/// Only lowercase accented letters are listed, so uppercase ones pass through
	/// RemoveSpecialCharacters unchanged.
	/// </summary>
	private char[] specials = { 'à', 'â', 'ç', 'é', 'è', 'ê', 'ë', 'î', 'ï', 'ô', 'û', 'ü', 'ÿ' };
	/// <summary>
	/// Index-for-index partner of specials, so both arrays must keep the same length and order.
	/// </summary>
	private char[] corrections = { 'a', 'a', 'c', 'e', 'e', 'e', 'e', 'i', 'i', 'o', 'u', 'u', 'y' };
	
	public BEHAVIOR behavior;
	[HideInInspector]
	public static LANG manager;
	public GameObject chooseLanguage;
	
	[System.Serializable]
		public class language
	{
		public LANGUAGE lang;
		public string displayName;
		public Texture flag;
		public TextAsset xml;
		public Dictionary<string, string> dico = new Dictionary<string, string>();
	}
	
	public enum LANGUAGE
	{
		FR,
		EN,
	}
	
	[HideInInspector]
	public LANGUAGE lang;
	public language[] languages;
	
	private language currentLanguage;
	
	// pour accès plus rapide et réutilisable
	public string TEXT(string ID)
	{
		string st = string.Empty;
		// On a missing ID, TryGetValue sets st to null, so null rather than the empty string is
		// returned.
		currentLanguage.dico.TryGetValue(ID, out st);
		return st;
	}
	
	public string RemoveSpecialCharacters(string text)
	{
		for(int i = 0; i < this.specials.Length; i++)
			text = text.Replace(this.specials[i], this.corrections[i]);
			
		return text;
	}

	// suffit d'appeller TEXT("XXX") pour obtenir le texte
	public string TEXT(string ID, LANGUAGE lang)
	{
		language selectedLanguage = null;
		for (int i = 0; i < languages.Length; ++i)
		{
			if (languages[i].lang == lang)
			{
				selectedLanguage = this.languages[i];
				break;
			}
		}
		
		if (selectedLanguage != null)
		{
			// The indexer throws KeyNotFoundException for an unknown ID; only a language absent
			// from languages yields the empty string.
			return selectedLanguage.dico[ID];
		}
		
		return string.Empty;
	}
	
	public void SetLanguage(LANGUAGE lang)
	{
		// If lang is not in languages, currentLanguage and this.lang keep their previous values.
		for(int i = 0; i < languages.Length; ++i)
		{
			if (languages[i].lang == lang)
			{
				this.currentLanguage = languages[i];
				this.lang = lang;
				
				break;
			}
		}
	}
	
	private void InitLanguages()
	{
		foreach(language l in this.languages)
		{
			if(l!=null && l.xml)
			{
				l.dico = new Dictionary<string, string>();
				TinyXmlParser.XmlDocument doc = new TinyXmlParser.XmlDocument();
				doc.LoadXml(l.xml.text);
				
				foreach(TinyXmlParser.XmlNode node in doc.FirstChild.ChildNodes)
				{
					// Keys are the root's child element names, so a duplicate name makes Add
					// throw; values are trimmed and folded, e.g. " Préféré " becomes "Prefere".
					l.dico.Add(node.Name, RemoveSpecialCharacters(node.Text.Trim()));
				}
			}
		}
	}
	
	private void Awake()
	{
		// A later copy destroys itself, so the first instance and its loaded dictionaries stay in
		// use across scene loads.
		if(manager)
			Destroy(this.gameObject);
		else
		{
			manager = this;
			DontDestroyOnLoad(this.gameObject);
			InitLanguages();
		}
	}
	
	void Start()
	{
		if(manager == this)
		{
			Instantiate(this.chooseLanguage);
		}
	}
}
