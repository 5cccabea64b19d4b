/*
 * Looks up translated strings by identifier from a text resource named "loca_" plus the language
 * stored in PlayerPrefs, or "eng" if none is stored. The file is loaded lazily on the first
 * lookup, and a failed load is not retried.
 */
using System;

using UnityEngine;

using System.Text; 

internal class CH_LocaHelper
{
	private static string[]	idents;
	private static string[]	entrys;
	internal static bool alreadyInitalized = false;
	
	internal static string Tr(string ident)
	{
		string entryString = GetLocaText(ident);
		if(entryString == null)
			return "ident: "+ident+" not found in loca!";
		else
			return entryString;
	}
	
	internal static string Tr(string ident, string dummytext)
	{
		string entryString = GetLocaText(ident);
		if(entryString == null)
			entryString = dummytext;
		return entryString;	
	}
	
	private static string GetLocaText(string ident)
	{
		if(!alreadyInitalized)
		{
			LoadLocaFile();
		}
		if(idents == null)
			return null;
		
		string entryString = null;
		for (int i=0; i<idents.Length; i++)
		{
			if(entryString == null && idents[i] == ident)
			{
				// Only the first matching line is used; later duplicates are skipped.
				entryString = entrys[i];
			}
		}
		if(entryString != null)
			return entryString.Replace("//n", "/n");
		return null;
	}
	
	private static void LoadLocaFile()
	{
		string locaIdent = "loca_"+PlayerPrefs.GetString("language", "eng");
		TextAsset asset = (TextAsset)Resources.Load(locaIdent);
		
		if(asset == null)
		{
			Debug.LogError("Could not load loca file : "+locaIdent);
			alreadyInitalized = true;
			return;
		}
		
		string[] temp = {"\n"};
		string[] lines = asset.text.Split(temp, StringSplitOptions.None);
		
		idents = new string[lines.Length];
		entrys = new string[lines.Length];
		
		temp[0] = "=";
		for(int i=0; i<lines.Length; i++)
		{
			string[] words = lines[i].Split(temp, StringSplitOptions.None);
			// Lines without exactly one "=" leave their slots null. Since "=" separates the parts,
			// entries write "$" for it, so "a=x$y\\nz" gives ident "a" with the text "x=y", a
			// newline, then "z".
			if(words.Length == 2)
			{
				idents[i] = words[0];
				entrys[i] = words[1];
				// be backward compatible
				entrys[i] = entrys[i].Replace("\\n","\n");
				entrys[i] = entrys[i].Replace("$","=");
			}
			else
			{
				Debug.LogWarning("loca error! false entry: '"+lines[i]+"'");
			}
		}
		alreadyInitalized = true;
	}
}
