/*
 * Builds and checks short codes made of three fixed-length parts: an ID derived from a device id,
 * a zero-padded or trimmed game id, and a check string. CreateCode and VerifyCode both derive the
 * check from the MD5 hash of the first two parts plus a password, turning hash bytes into
 * Crockford Base32 letters through EncodeLetters. Both sides must therefore use the same password
 * and part lengths.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
 
 public static class AktionscodeUtil
{
	public static string CreateCode(string udid, string spieleID, string password, int lenShortID, int lenSpieleID, int lenCheck)
	{		
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		
		//check udid
		string shortID = CreateShortID(udid, lenShortID);		
		//check spieleid
		Debug.Log("1");
		spieleID = AdjustSpieleID(spieleID, lenSpieleID);
		Debug.Log("2");
		//create checksum
		string checkString = EncodeLetters(GetMD5Hash(shortID + spieleID + password), lenCheck);
		Debug.Log("3");
		return shortID + spieleID + checkString;
	}
	
	public static bool VerifyCode(string code, string password, int lenShortID, int lenSpieleID, int lenCheck, out string shortID, out string spieleID)
	{
		shortID = null;
		spieleID = null;
		if (code == null)
			return false;
	    code = code.Trim();
		//check parameters
		if(code.Length != (lenShortID + lenSpieleID + lenCheck) || lenShortID < 0 || lenSpieleID < 0 || lenCheck < 0)
			return false;
	
		//get parts
		shortID = code.Substring(0, lenShortID);
		spieleID = code.Substring(lenShortID, lenSpieleID);
		string checkString = code.Substring(lenShortID+lenSpieleID, lenCheck);
		

		// The recomputed check uses uppercase letters only; the comparison below lets the typed
		// check differ in case and confuse o with 0 and i or l with 1.
		string checkStringFromInput = EncodeLetters(GetMD5Hash(shortID + spieleID + password), lenCheck);

		return EqualsCrockfordCode(checkString, checkStringFromInput);
	}
	
	// Crockford Base32 Document
	// http://www.crockford.com/wrmg/base32.html
	// Crockford-Code takes care about similarities between characters
	// abEdegh -> abedegh
	// 0o -> 00
	// 1l1I -> 1111
	private static bool EqualsCrockfordCode(string strA, string strB)
	{
		strA = strA.Trim();
		strB = strB.Trim();
		if(strA.Length != strB.Length)
			return false;
		for(int i=0; i<strA.Length; i++)
		{
			if(NormalizeCrockford(strA[i]) != NormalizeCrockford(strB[i]))
				return false;
		}
		return true;
	}
	
	private static char NormalizeCrockford(char ch)
	{
		ch = char.ToLower(ch);
		if(ch=='o')
			ch='0';
		else if(ch=='i' || ch=='l')
			ch = '1';
		return ch;
	}
	
	const string CrockfordCodeLookup = "0123456789ABCDEFGHJKMNPQRSTVWXYZ";
	
	private static string CreateShortID(string udid, int lenShortID)
	{
		Debug.Log("01");
		Debug.Log(udid);
		
		byte[] hash = GetMD5Hash(udid);
		
		
		Debug.Log("02");
		return EncodeLetters(hash, lenShortID);
	}
	
	/// <summary>
	/// Example with length 5: "123" becomes "00123", while "1234567" keeps its last five
	/// characters, "34567".
	/// </summary>
	private static string AdjustSpieleID(string spieleID, int lenSpieleID)
	{
		Debug.Log("11");
		//Neutralisierung
		spieleID = spieleID.Trim();
		Debug.Log("12");
		//entweder 0er ran haengen
		while(spieleID.Length < lenSpieleID)
			spieleID = "0" + spieleID;
		Debug.Log("13");
		//oder kuerzen
		if(spieleID.Length > lenSpieleID)
			spieleID = spieleID.Substring(spieleID.Length-lenSpieleID, lenSpieleID);
		Debug.Log("14");
		return spieleID;
	}
	
	private static byte[] GetMD5Hash(string text)
	{
		return MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
	}	
	
	private static string EncodeLetters(byte[] hash, int numLetters)
	{
		Debug.Log("021");
		char[] chars = new char[numLetters];
		
		Debug.Log("022");
		
		for(int i=0; i < Math.Min(16, numLetters); i++)
		{
			// Each character takes the low five bits of one hash byte, a value from 0 to 31
			// indexing the 32-letter table; for example byte 200 gives 200 & 31 = 8 and the letter
			// '8'.
			chars[i] = CrockfordCodeLookup[ (hash[i] & 31) ];
		}
		
		Debug.Log("023");
		
		return new string(chars);
	}
	
}
