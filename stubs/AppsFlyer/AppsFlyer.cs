// Stand-in for the AppsFlyer Unity plugin (AppsFlyer): sends nothing, records each call in Calls for tests and logs it.
using System.Collections.Generic;
using System.Linq;

public class AppsFlyer
{
	// one entry per call: method name, then its arguments
	public static readonly List<object[]> Calls = new List<object[]>();

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Calls.Add(new object[] { "trackRichEvent", eventName, eventValues });
		UnityEngine.Debug.Log("AppsFlyer.trackRichEvent " + eventName + " {" + string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value)) + "}");
	}

	public static void setCustomerUserID(string customerUserID)
	{
		Calls.Add(new object[] { "setCustomerUserID", customerUserID });
		UnityEngine.Debug.Log("AppsFlyer.setCustomerUserID " + customerUserID);
	}
}
