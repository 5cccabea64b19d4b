// Stand-in for the reward server's REST request (rewards for offers): sends nothing over the network
// and answers at once with an empty list, so no reward is ever granted.
using System;
using System.Threading;
using UnityEngine;

public class RewardServerRequest
{
	// Completes synchronously; the callback is not called (callers handle CompletedSynchronously).
	public IAsyncResult DoRestRequest<T>(string url, string method, AsyncCallback callback, object state, object body) where T : new()
	{
		int query = url.IndexOf('?');
		Debug.Log("reward server: " + method + " " + (query >= 0 ? url.Substring(0, query) : url) + " not sent (offline stand-in), empty answer");
		return new Answer(state, new T());
	}

	public T GetFromQueue<T>(IAsyncResult result)
	{
		return (T)((Answer)result).m_Body;
	}

	class Answer : IAsyncResult
	{
		internal readonly object m_Body;
		readonly object m_State;
		internal Answer(object state, object body) { m_State = state; m_Body = body; }
		public object AsyncState { get { return m_State; } }
		public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
		public bool CompletedSynchronously { get { return true; } }
		public bool IsCompleted { get { return true; } }
	}
}
