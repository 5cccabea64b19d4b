// Stand-in for the Android in-app billing plugin. It answers UNPAID: a purchase request is accepted
// and fails one frame later (delivered from Update of a hidden receiver object, as the plugin's
// callbacks arrive); a restore finds nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidBilling
{
	public static event Action<string> purchaseFailed;

	static BillingCallbackReceiver m_Receiver;

	public static bool requestPurchase(string itemId, int quantity)
	{
		Debug.Log("billing: purchase of " + quantity + " x " + itemId + " requested");
		if (m_Receiver == null)
		{
			GameObject receiver = new GameObject();
			receiver.name = "BillingCallbackReceiver";
			UnityEngine.Object.DontDestroyOnLoad(receiver);
			m_Receiver = (BillingCallbackReceiver)receiver.AddComponent(typeof(BillingCallbackReceiver));
		}
		m_Receiver.m_Requested.Add(itemId);
		return true;
	}

	public static string[] restoreTransactions()
	{
		Debug.Log("billing: restore found no purchases");
		return new string[0];
	}

	internal static void Fail(string itemId)
	{
		Debug.Log("billing: purchase of " + itemId + " failed (not paid)");
		if (purchaseFailed != null) purchaseFailed(itemId);
	}
}

public class BillingCallbackReceiver : MonoBehaviour
{
	internal readonly List<string> m_Requested = new List<string>();
	readonly List<string> m_Due = new List<string>();

	// a request answered in the frame after it was made
	void Update()
	{
		string[] due = m_Due.ToArray();
		m_Due.Clear();
		m_Due.AddRange(m_Requested);
		m_Requested.Clear();
		foreach (string itemId in due) AndroidBilling.Fail(itemId);
	}
}
