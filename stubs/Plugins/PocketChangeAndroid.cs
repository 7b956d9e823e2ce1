// Stand-in for the PocketChange rewards service plugin: a plain stand-in that records its calls.
using UnityEngine;

public class PocketChangeAndroid
{
    public static void DisplayNotification() { Host.Record("PocketChange notification"); }
    public static void OpenShop() { Host.Record("PocketChange shop"); }
}
