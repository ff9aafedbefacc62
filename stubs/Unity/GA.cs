// Stand-in for the GA analytics library: an event is written to the log and sent nowhere.
using UnityEngine;

public class GA {
    public static readonly GA API = new();
    public readonly BusinessEvents Business = new();
    public class BusinessEvents {
        public void NewEvent(string eventName, string currency, int amount) => Debug.Log("GA business event " + eventName + " " + currency + " " + amount);
    }
}
