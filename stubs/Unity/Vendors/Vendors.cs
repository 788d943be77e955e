// Stand-ins for the vendor SDKs the game calls. None is rebuilt; each lets the game's code run:
// - DataEye analytics (DCAccount, DCTask, DCLevels, DCCoin): writes each event to the log.
// - O4GameEventListener (channel billing): answers unpaid; no purchase completes.
// - DorvaDexEventListener (channel sign-in SDK): initSdk signs nobody in.
// - StoreKitEventListener (Prime31 StoreKit listener component): an empty component.
using UnityEngine;

public enum DCAccountType { Anonymous, Registered }

public enum DCTaskType { MainLine, Branch }

public static class DCAccount
{
    public static void login(string accountId) { Debug.Log("DataEye: login " + accountId); }
    public static void setAccountType(DCAccountType type) { Debug.Log("DataEye: account type " + type); }
    public static void setGameServer(string server) { Debug.Log("DataEye: game server " + server); }
}

public static class DCTask
{
    public static void begin(string taskId, DCTaskType type) { Debug.Log("DataEye: task begin " + taskId + " " + type); }
}

public static class DCCoin
{
    public static void gain(string reason, string coinType, long amount, long total) { Debug.Log("DataEye: " + coinType + " +" + amount + " (" + reason + "), now " + total); }
    public static void lost(string reason, string coinType, long amount, long total) { Debug.Log("DataEye: " + coinType + " -" + amount + " (" + reason + "), now " + total); }
}

public static class DCLevels
{
    public static void begin(int levelId, string levelName) { Debug.Log("DataEye: level begin " + levelId + " " + levelName); }
    public static void fail(string levelId, string reason) { Debug.Log("DataEye: level fail " + levelId + " " + reason); }
}

public class O4GameEventListener
{
    public static readonly O4GameEventListener instance = new O4GameEventListener();

    /// <summary>The billing stand-in: the purchase is not paid, so nothing is delivered.</summary>
    public void BuyIap(string productId) { Debug.Log("Billing: " + productId + " not paid"); }
}

public class DorvaDexEventListener
{
    public static readonly DorvaDexEventListener instance = new DorvaDexEventListener();

    public void initSdk() { Debug.Log("Channel SDK: initialised, nobody signed in"); }
}

public class StoreKitEventListener : MonoBehaviour { }
