/*
 * Schedules visiting critters in the current sphere: other players' shared critters, system
 * roamers from other spheres, one limited-edition critter per session, and the migrating whale.
 * Coroutines started in Start poll the server and adjust which of the local user's owned critters
 * are shared. UpdateWaldos, called with a time step, releases queued visitors into the sim and
 * sends them away when their lifetime runs out. InitWaldos must run before the lists are used.
 * Entries in waldos with null wanderingData are system roamers; the rest are visitors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WaldoManager : MonoBehaviour
{
    public static bool launchWhale = false;
    public static bool launchWOD = false;
    /// <summary>
    /// Whale migration state: the zone layout read once, the local user's zone, and the whale's
    /// current zone.
    /// </summary>
    private static UniqueMigratorData blueWhaleData = new UniqueMigratorData();

    /// <summary>
    /// Visitor records received from the server wait here until UpdateWaldos releases them into
    /// waldos.
    /// </summary>
    private static List<WanderingWaldoData> wanderingWaldos;
    private static List<WaldoTrackingData> waldos;

    /// <summary>
    /// Limited-edition timing in seconds. The first check waits 300 s, a spawn needs 30 s in the
    /// current sphere, checks repeat every 600 s, the server is asked about a 120 s window, and a
    /// spawn happens only when that count is 0, once per session.
    /// </summary>
    public static bool leItemsReceived = false;
    private static int leSpawnCnt = 0;
    private static int leMaxSpawnCntPerSession = 1;
    private static float leMinInSphereTime = 30f;
    private static float leMinInGameTime = 300f; // 5 mins
    private static float leCheckAgainTime = 600f; // 10 mins
    private static int leSpawnTimeBlob = 120; // 2 mins
    private static int leSpawnTimeBlobMaxCount = 0; // do not add a limited edition critters if there is other player spawning this LE critter

    private static float getNewVisitorTimer = 0f;

    private static Log log = Log.GetLog(typeof(WaldoManager).FullName);

    /// <summary>
    /// Period of UpdateSharedRoamers in seconds. It also sets how recent a roam must be for sharing
    /// and how old for unsharing.
    /// </summary>
    private static float updateSharedRoamersTime = 21f;

    //low time == mostly local
    private static int lowShareTimeMin = 120; //2 mins
    /// <summary>
    /// GetShareDuration uses these bands to pick share lengths, and UpdateSharedRoamers uses them
    /// to pick unsharing odds by age.
    /// </summary>
    private static int lowShareTimeMax = 240; //4 mins
    //med time == mix of local/accross world
    private static int medShareTimeMin = 14400; //4-6 hours
    private static int medShareTimeMax = 21600;
    //high time == mostly one local and one accross world
    private static int highShareTimeMin = 64800; //18-24 hours
    private static int highShareTimeMax = 86400;
    /// <summary>
    /// Cycles 0, 1, 2, so GetShareDuration rotates low, medium and high durations.
    /// </summary>
    private static int shareTimeToggler = 0;

    public static bool showFirstWaldoNotification = false;

    /// <summary>
    /// Flips on every UpdateVisitors pass, changing which visitor kind is checked last.
    /// </summary>
    private static bool nativeHasPriority = false;

    public static ForceTriggerWorldOceanDayDelegate ForceTriggerWorldOceanDay;
    public static VisitingCritterDelegate VisitingCritterArrived;
    public static VisitingCritterDelegate VisitingCritterLeft;
    
    // Use this for initialization
    void Awake()
    {
    }

    void Start()
    {
        // The visitor poll runs in every mode; when TimesSquareManager.isTimesSquare is set, none
        // of the other coroutines start.
        StartCoroutine(UpdateVisitors());
        if (TimesSquareManager.isTimesSquare)
        {
            return;
        }
        StartCoroutine(UpdateUniqueRoamers());
        StartCoroutine(LimitedEditionCheck());
        StartCoroutine(UpdateLastRoamedTime());
        StartCoroutine(UpdateSharedRoamers());
    }

    void UniqueMigratorMessageClicked()
    {
        // Travels to the whale sphere only when the player is neither already there nor loading
        // it.
        if (SphereManager.GetCurrentSphere() != DatabaseManager.JALAPAGOS_SPHERE_ID && SphereManager.GetLoadingSphere() != DatabaseManager.JALAPAGOS_SPHERE_ID)
        {
            GUIStateManager.TravelToSphere(DatabaseManager.JALAPAGOS_SPHERE_ID);
        }
    }

    private IEnumerator UpdateLastRoamedTime()
    {
        while (true)
        {
            // The interval is reread from DynamicCritterManager on each loop.
            NetworkManager.Singleton.ResetLastOwnedTime();
            yield return new WaitForSeconds(DynamicCritterManager.Singleton.shareDuration);
        }        
    }

    /// <summary>
    /// Orders by lastRoamedDateTime, earliest first.
    /// </summary>
    private static int CompareOwnedLastRoamerTime(OwnedItemData x, OwnedItemData y)
    {
        float diff = (float)x.lastRoamedDateTime.Subtract(y.lastRoamedDateTime).TotalSeconds;
        if (diff == 0)
        {
            return 0;
        }
        else if (diff < 0)
        {
            return -1;
        }

        return 1;
    }

    private void InitSharedRoamers()
    {
        // The sort reorders DatabaseManager.ownedItems itself, with the longest-unroamed first, so
        // the local user's oldest critters take the shared slots up to GetCurMaxShareCnt and the
        // rest are unshared. Newly acquired or unnamed critters keep their flag.
        DatabaseManager.ownedItems.Sort(CompareOwnedLastRoamerTime);
        
        int max_shared = DatabaseManager.GetCurMaxShareCnt();
        int num_shared = 0;

        int my_id = UserManager.MyUser.userID;

        foreach (OwnedItemData ownedItem in DatabaseManager.ownedItems)
        {
            if (ownedItem.userID != my_id)
            {
                continue;
            }

            if (ownedItem.newlyAquired || ownedItem.waitingToName)
            {
                continue;
            }

            if (num_shared < max_shared)
            {
                ownedItem.shared = true;
                num_shared++;
            }
            else
            {
                ownedItem.shared = false;
            }
        }
    }

    private IEnumerator UpdateSharedRoamers()
    {
        while (!DatabaseManager.ownedItemsInited)
        {
            yield return null;
        }

        // Each pass shares the local user's settled critters that roamed within the last 31 s (21
        // + 10). A critter still in the sphere is sent away first if it has lived over 60 s; a
        // younger one waits for a later pass.
        InitSharedRoamers();
        while (true)
        {
            int my_id = UserManager.MyUser.userID;
            foreach (OwnedItemData oi in DatabaseManager.ownedItems)
            {
                float diff = (float)StartupObject.ServerTime.Subtract(oi.lastRoamedDateTime).TotalSeconds;
                if (!oi.shared && oi.userID == my_id && !oi.newlyAquired && !oi.waitingToName && diff < (updateSharedRoamersTime + 10f))
                {
                    bool ok = true;
                    CritterInfo critter = SimInstance.Instance.GetOwnedCritterWithOwnedID(oi.ownedID);
                    if (critter != null)
                    {
                        if (critter.lifetime > 60f)
                        {
                            SimInstance.Instance.LeaveScene(critter, true, -1, false);
                        }
                        else
                        {
                            ok = false;
                        }
                    }

                    if (ok)
                    {
                        oi.shared = true;
                    }
                }
            }

            int cur_share = DatabaseManager.GetCurShareCnt();
            int max_share = DatabaseManager.GetCurMaxShareCnt();
            // When too many are shared, the excess is cut in up to three passes, each stopping
            // once nothing is left to cut. For example, 7 shared against a limit of 5 leaves 2 to
            // unshare.
            if (cur_share > max_share)
            {
                int no_more_share = cur_share - max_share;
                foreach (OwnedItemData oi in DatabaseManager.ownedItems)
                {
                    if (oi.userID != my_id || !oi.shared || no_more_share <= 0)
                    {
                        continue;
                    }

                    float diff = (float)StartupObject.ServerTime.Subtract(oi.lastRoamedDateTime).TotalSeconds;

                    // Pass one spares critters that roamed within the last 21 s and gives the rest
                    // a chance by age: 5% for 120 to 240 s, 10% for 4 to 6 hours, 20% for 18 to 24
                    // hours, and 5% for any other age over 120 s.
                    if (diff < updateSharedRoamersTime)
                    {
                        continue;
                    }

                    if (diff > (float)lowShareTimeMin)
                    {
                        if (diff < (float)lowShareTimeMax)
                        {
                            if (UnityEngine.Random.value < 0.05f)
                            {
                                oi.shared = false;
                                no_more_share--;
                            }
                        }
                        else if (diff > (float)medShareTimeMin && diff < (float)medShareTimeMax)
                        {
                            if (UnityEngine.Random.value < 0.1f)
                            {
                                oi.shared = false;
                                no_more_share--;
                            }
                        }
                        else if (diff > (float)highShareTimeMin&& diff < (float)highShareTimeMax)
                        {
                            if (UnityEngine.Random.value < 0.2f)
                            {
                                oi.shared = false;
                                no_more_share--;
                            }
                        }
                        else
                        {
                            if (UnityEngine.Random.value < 0.05f)
                            {
                                oi.shared = false;
                                no_more_share--;
                            }
                        }
                    }
                }

                // Pass two unshares any shared critter that roamed more than 21 s ago. Pass three,
                // for whatever excess remains, unshares critters native to the current sphere
                // regardless of age.
                if (no_more_share > 0)
                {
                    foreach (OwnedItemData oi in DatabaseManager.ownedItems)
                    {
                        if (oi.userID != my_id || !oi.shared || no_more_share <= 0)
                        {
                            continue;
                        }

                        float diff = (float)StartupObject.ServerTime.Subtract(oi.lastRoamedDateTime).TotalSeconds;

                        if (diff > updateSharedRoamersTime)
                        {
                            oi.shared = false;
                            no_more_share--;
                        }
                    }
                }

                if (no_more_share > 0)
                {
                    foreach (OwnedItemData oi in DatabaseManager.ownedItems)
                    {
                        if (oi.userID != my_id || !oi.shared || no_more_share <= 0)
                        {
                            continue;
                        }

                        int sphere_id = DatabaseManager.GetSphereIDForVariantID(oi.variantID);
                        if (sphere_id == SphereManager.GetCurrentSphere())
                        {
                            oi.shared = false;
                            no_more_share--;
                        }
                    }
                }
            }

            yield return new WaitForSeconds(updateSharedRoamersTime);
        }
    }

    // get blue whale migration data from server
    private IEnumerator UpdateUniqueRoamers()
    {
        // do not use for a bit on load, so user doesn't miss out on unique visitor
        while (CameraManager.IsInIntroCamMode())
        {
            yield return new WaitForSeconds(10f);
        }
        // The zone layout is fetched once. A network error, a parse failure or a missing zone list
        // ends the coroutine for the session.
        string url = NetworkManager.Singleton.api.baseURL + "/api/1.0/data/blue-whale-migration.json";
        HTTP.Request data_request = new HTTP.Request("get", url);
        data_request.Send();
        while (!data_request.isDone) { yield return null; }

        if (NetworkManager.Singleton.NetworkError(data_request, false))
        {
            Log.Main.Error("Network Error getting blue whale migration data from server. Blue whale not migrating here. :(");
            yield break;
        }

        Hashtable blue_data = data_request.response.Object;

        if (blue_data == null)
        {
            Log.Main.Error("Could not parse blue whale migration data from server. Blue whale not migrating here. :(");
            yield break;
        }

        // The casts need number_of_zones and time_in_zone present as ints.
        blueWhaleData.numberOfZones = (int)blue_data["number_of_zones"];
        blueWhaleData.timeInZone = (int)blue_data["time_in_zone"];
        ArrayList zone_data = (ArrayList)blue_data["zone_data"];

        if (zone_data == null)
        {
            Log.Main.Error("No zone data? Blue whale not migrating here. :(");
            yield break;
        }

        blueWhaleData.zoneData = new List<UniqueMigratorZoneData>();

        for (int zone_index = 0; zone_index < zone_data.Count; zone_index++)
        {
            Hashtable zone = (Hashtable)zone_data[zone_index];
            UniqueMigratorZoneData new_data = new UniqueMigratorZoneData();
            new_data.zoneID = (int)zone["zone"];
            new_data.interest = (string)zone["interest"];
            new_data.city = (string)zone["city"];
            new_data.country = (string)zone["country"];
            new_data.message = (string)zone["message"];

            blueWhaleData.zoneData.Add(new_data);
        }

        // Longitude is moved into 0..360 and zones are numbered from 1. With 12 zones each covers
        // 30 degrees, so longitude -75 becomes 285, and 285/30 + 1 = 10.5 truncates to zone 10.
        float my_long = UserManager.MyUser.longitude;
        if (my_long < 0)
        {
            my_long = 360f + my_long;
        }

        float deg_per_zone = 360f / blueWhaleData.numberOfZones;
        blueWhaleData.myZone = (int)(my_long / deg_per_zone + 1f);

        while (true)
        {
            // The whale's zone is polled every 30 s. A network error just waits for the next poll,
            // while an unparsable reply stops polling.
            yield return new WaitForSeconds(30f);
            url = NetworkManager.Singleton.api.baseURL + "/api/1.0/Roamers/Whale/Zone"; 

            HTTP.Request zone_request = new HTTP.Request("get", url);
            zone_request.Send();
            while (!zone_request.isDone) { yield return null; }

            if (NetworkManager.Singleton.NetworkError(zone_request, false))
            {
                log.Warning("Problem getting whale location");
                continue;
            }

            Hashtable whale_zone = zone_request.response.Object;

            if (whale_zone == null)
            {
                log.Warning("Could not parse blue whale migration data from server. Blue whale not migrating here. :(");
                yield break;
            }

            int og_zone = blueWhaleData.critterZone;

            blueWhaleData.critterZone = (int)whale_zone["current_zone"];

            // The migration message appears only on a change from a positive earlier zone, so the
            // first reading shows nothing.
            if (og_zone != blueWhaleData.critterZone && og_zone > 0)
            {
                SideMessageManager.WhaleMigration(WaldoManager.GetWhaleGeolocation());
            }

            PelranoLog.Ben("GLOBAL WHALE - MY ZONE = " + blueWhaleData.myZone);

            // While launchWOD is set and the user does not own the whale sphere, it is unlocked
            // locally on every poll.
            if (WaldoManager.launchWOD && !UserManager.MyUser.OwnsSphere(DatabaseManager.JALAPAGOS_SPHERE_ID))
            {
                PelranoLog.Ben("LOCAL UNLOCK WHALE SPHERE BECAUSE IT IS WOD!");
                GUITravelWidget.LocalUnlockSphere(DatabaseManager.JALAPAGOS_SPHERE_ID);
                PelranoLog.Ben("LOCAL UNLOCK WHALE SPHERE BECAUSE IT IS WOD!");
            }
        }
    }

    public static string GetWhaleGeolocation()
    {
        // Returns the country of the whale's current zone, or a fixed fallback name when the zone
        // data is absent or has no match.
        if (blueWhaleData != null && blueWhaleData.zoneData != null)
        {
            foreach (UniqueMigratorZoneData data in blueWhaleData.zoneData)
            {
                if (blueWhaleData.critterZone == data.zoneID)
                {
                    return data.country;
                }
            }
        }

        return "Atlantic Ocean";
    }

    private IEnumerator LimitedEditionCheck()
    {
        // After the initial wait, the limited-edition list is requested and the coroutine checks
        // each second until leItemsReceived turns true.
        yield return new WaitForSeconds(leMinInGameTime);

        NetworkManager.Singleton.GetLimitedEditionItems();
        while (!leItemsReceived)
        {
            yield return new WaitForSeconds(1f);
        }

        while (true)
        {
            // Snapshots retry after 30 s; loading, travel, the whale sphere and the inspiration
            // sphere retry after 10 s. None of these uses the 600 s wait.
            if (SnapshotSetup.takingSnapShot)
            {
                yield return new WaitForSeconds(30f);
                continue;
            }

            if (SphereManager.IsLoadingSphere() ||
                CameraManager.IsInTravelCamera() ||
                SphereManager.GetCurrentSphere() == DatabaseManager.JALAPAGOS_SPHERE_ID ||
                SphereManager.GetCurrentSphere() == DatabaseManager.INSPIRATION_SPHERE_ID)
            {
                yield return new WaitForSeconds(10f);
                continue;
            }

            // Before 30 s in the sphere nothing is tried, and the loop still waits the full 600 s.
            if (SimInstance.Instance.realTimeRunningSimInSphere > leMinInSphereTime)
            {
                int le_variant_id = DatabaseManager.GetRandomUncollectedLimitedEditionVariantForCurrentSphere();
                // When no uncollected limited edition is left, a collected one is used about a
                // third of the time.
                if (le_variant_id == -1 && UnityEngine.Random.value < 0.33f)
                {
                    le_variant_id = DatabaseManager.GetRandomCollectedLimitedEditionVariantForCurrentSphere();
                }

                if (le_variant_id != -1)
                {
                    string php_session = string.Empty;
                    string url = NetworkManager.Singleton.api.baseURL + "/api/itemvariants/spawncount/" + le_variant_id + "/for/" + leSpawnTimeBlob + ".json?sid=" + php_session;
                    HTTP.Request spawn_request = new HTTP.Request("get", url);
                    spawn_request.Send();
                    while (!spawn_request.isDone) { yield return null; }
                    if (NetworkManager.Singleton.NetworkError(spawn_request, false))
                    {
                        yield break;
                    }

                    log.Trace("spawn count response : " + spawn_request.response.Text);
                    JSONObject response = new JSONObject(spawn_request.response.Text);
                    if (response == null || response.type == JSONObject.Type.NULL)
                    {
                        yield break;
                    }

                    int cnt = JSONObject.LookupInt(response, "count");
                    // The critter spawns only when the server counts no spawn of this variant in
                    // the window, and the spawn is then reported. Any network or parse error ends
                    // the whole check for the session.
                    if (cnt <= leSpawnTimeBlobMaxCount)
                    {
                        AddAWaldo(le_variant_id, -1, null);
                        url = NetworkManager.Singleton.api.baseURL + "/api/itemvariants/addspawned/" + le_variant_id + ".json";
                        HTTP.Request new_spawn_request = new HTTP.Request("post", url);
                        new_spawn_request.Send();
                        while (!new_spawn_request.isDone) { yield return null; }
                        if (NetworkManager.Singleton.NetworkError(new_spawn_request, false))
                        {
                            log.Error("Error posting about our spawn.");
                            yield break;
                        }

                        leSpawnCnt++;

                        DebugDisplay.AddDebugText("spawned limited edition :: " + spawn_request.response.Text);
                    }
                }
            }

            // With one spawn allowed per session, the coroutine ends after its first spawn.
            if (leSpawnCnt >= leMaxSpawnCntPerSession)
            {
                yield break;
            }

            yield return new WaitForSeconds(leCheckAgainTime);
        }
    }

    #region Public API

    public static void InitWaldos()
    {
        // Resets tracking and limited-edition state; the visitor poll interval comes from
        // DynamicCritterManager.
        waldos = new List<WaldoTrackingData>();
        leSpawnCnt = 0;
        leItemsReceived = false;
        wanderingWaldos = new List<WanderingWaldoData>();
        getNewVisitorTimer = DynamicCritterManager.Singleton.checkWhiteBoardTime;
    }

    /// <summary>
    /// sphere_id is not read; both lists are emptied.
    /// </summary>
    public static void ClearWaldoLists( int sphere_id )
    {
        waldos.Clear();
        waldos.TrimExcess();
        wanderingWaldos.Clear();
        wanderingWaldos.TrimExcess();
    }

    /// <summary>
    /// System roamers are tracked entries without wanderingData.
    /// </summary>
    public static bool DoesFoundSystemWaldoExist(int variant_id)
    {
        foreach (WaldoTrackingData waldo in waldos)
        {
            if (waldo != null && waldo.variantID == variant_id && waldo.wanderingData == null)
            {
                return true;
            }
        }

        return false;
    }

    public static int NumWaldos()
    {
        int cnt = 0;
        foreach (WaldoTrackingData waldo in waldos)
        {
            if (waldo != null)
            {
                cnt++;
            }
        }

        return cnt;
    }

    public static int NumSystemWaldos()
    {
        int cnt = 0;
        foreach (WaldoTrackingData waldo in waldos)
        {
            if (waldo != null && waldo.wanderingData == null)
            {
                cnt++;
            }
        }

        return cnt;
    }

    public static int NumVisitorWaldos()
    {
        int cnt = 0;
        foreach (WaldoTrackingData waldo in waldos)
        {
            if (waldo != null && waldo.wanderingData != null)
            {
                cnt++;
            }
        }

        return cnt;
    }

    public static int NumNativeVisitorWaldos()
    {
        // Native means the visitor's variant belongs to the current sphere according to its item
        // data.
        int cnt = 0;
        int cur_s_id = SphereManager.GetCurrentSphere();
        foreach (WaldoTrackingData waldo in waldos)
        {
            if (waldo != null && waldo.wanderingData != null)
            {
                int s_id = DatabaseManager.GetSphereIDForVariantID(waldo.variantID);
                if (s_id == cur_s_id)
                {
                    cnt++;
                }
            }
        }

        return cnt;
    }

    public static int NumNonNativeVisitorWaldos()
    {
        int cnt = 0;
        int cur_s_id = SphereManager.GetCurrentSphere();
        foreach (WaldoTrackingData waldo in waldos)
        {
            if (waldo != null && waldo.wanderingData != null)
            {
                int s_id = DatabaseManager.GetSphereIDForVariantID(waldo.variantID);
                if (s_id != cur_s_id)
                {
                    cnt++;
                }
            }
        }

        return cnt;
    }

    /// <summary>
    /// Compares by reference, so only the exact WaldoData object created by AddAWaldo matches.
    /// </summary>
    public static bool IsWaldoValid(WaldoData waldo_to_check)
    {
        foreach (WaldoTrackingData waldo in waldos)
        {
            if (waldo != null && waldo.waldoData == waldo_to_check)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only wanderers with a positive owned id report a name or user id; the others give null or
    /// -1.
    /// </summary>
    public static string GetWandererName(WaldoData waldo_data)
    {
        if (!waldo_data.isWanderer)
        {
            return null;
        }

        foreach (WaldoTrackingData waldo in waldos)
        {
            if (waldo == null)
            {
                continue;
            }

            if (waldo.waldoData == waldo_data && waldo.wanderingData.ownedID > 0)
            {
                return waldo.wanderingData.name;
            }
        }

        return null;
    }

    public static int GetWandererUserID(WaldoData waldo_data)
    {
        if (!waldo_data.isWanderer)
        {
            return -1;
        }

        foreach (WaldoTrackingData waldo in waldos)
        {
            if (waldo == null)
            {
                continue;
            }

            if (waldo.waldoData == waldo_data && waldo.wanderingData.ownedID > 0)
            {
                return waldo.wanderingData.userID;
            }
        }

        return -1;
    }

    public static void ForceAddAWaldo(int variant_id, int owned_id, bool post_load) {
        WaldoTrackingData  waldoTrack = AddAWaldo(variant_id, owned_id, null);
        if (post_load)
        {
            waldoTrack.waldoData.postLoadRoamer = true;
        }
    }

    /// <summary>
    /// masterIndex -1 means the critter is not in the sim yet, and a showDelay of 0 lets the next
    /// UpdateWaldos queue it. A visitor uses its server duration as lifetime; a system roamer gets
    /// a random lifetime between DynamicCritterManager's minimum and maximum.
    /// </summary>
    private static WaldoTrackingData AddAWaldo(int variant_id, int owned_id, WanderingWaldoData wander_data)
    {
        WaldoTrackingData new_waldo = new WaldoTrackingData();
        new_waldo.variantID = variant_id;
        new_waldo.ownedID = owned_id;
        new_waldo.showDelay = 0f;
        new_waldo.waldoData = new WaldoData();
        new_waldo.waldoData.isWanderer = (wander_data != null);
        new_waldo.waldoData.postLoadRoamer = false;
        new_waldo.waldoData.masterIndex = -1;
        new_waldo.released = false;
        new_waldo.wanderingData = wander_data;
        new_waldo._marked = false;
        if (wander_data != null)
        {
            new_waldo.waldoData.totalLifeTime = wander_data.duration;
        }
        else
        {
            new_waldo.waldoData.totalLifeTime = UnityEngine.Random.Range(DynamicCritterManager.Singleton.minSystemRoamerInSphereLifetime, DynamicCritterManager.Singleton.maxSystemRoamerInSphereLifetime);
        }

        waldos.Add(new_waldo);
        return new_waldo;
    }

    public static void RemoveWaldo(int master_index)
    {
        WaldoTrackingData remove_waldo = null;
        // If several entries share the index, the last one is removed. Its visitor record goes
        // too, so it cannot be released again.
        for (int index = 0; index < waldos.Count; index++)
        {
            WaldoTrackingData waldo = waldos[index];
            if (waldo.waldoData.masterIndex == master_index)
            {
                remove_waldo = waldo;
            }
        }

        if (remove_waldo != null)
        {
            if (remove_waldo.wanderingData != null)
            {
                wanderingWaldos.Remove(remove_waldo.wanderingData);
            }

            waldos.Remove(remove_waldo);
        }
        waldos.TrimExcess();
    }

    public static int GetShareDuration()
    {
        // Users with at most 5 owned critters get 120 to 240 s, with a 1% chance of 4 to 6 hours.
        // Larger collections rotate on successive calls: toggler 0 gives 120 to 240 s, 1 gives 4
        // to 6 hours, 2 gives 18 to 24 hours, then back to 0. The int Random.Range excludes its
        // upper bound.
        int min_time = lowShareTimeMin;
        int max_time = lowShareTimeMax;

        if (DatabaseManager.ownedItems.Count <= DatabaseManager.ownedCntForMin)
        {
            if (UnityEngine.Random.value < 0.01f)
            {
                min_time = medShareTimeMin;
                max_time = medShareTimeMax;
            }
        }
        else
        {
            if (shareTimeToggler == 1)
            {
                min_time = medShareTimeMin;
                max_time = medShareTimeMax;
            }
            else if (shareTimeToggler == 2)
            {
                min_time = highShareTimeMin;
                max_time = highShareTimeMax;
            }
            shareTimeToggler++;
            if (shareTimeToggler > 2)
            {
                shareTimeToggler = 0;
            }
        }

        return UnityEngine.Random.Range(min_time, max_time);
    }

    public static void VisitorUserDataReceived(int userId, UserData user)
    {
        // A failed user lookup drops every visitor record from that user; a successful one marks
        // them ready for UpdateWaldos to release.
        if (user == null)
        {
            wanderingWaldos = wanderingWaldos.Where(waldo => waldo.userID != userId).ToList();
            return;
        }

        foreach (WanderingWaldoData waldoData in wanderingWaldos)
        {
            if (waldoData.userID == userId)
            {
                waldoData.userDataLocal = true;
            }
        }
    }

    public static void VisitorReceived(int sphere_id, string json_text)    
    {
        // Replies are ignored during loading or travel. A null, JSON-null or empty reply marks the
        // sphere as having no visitors.
        if (SphereManager.IsLoadingSphere() || CameraManager.IsInTravelCamera())
        {
            return;
        }

        if (json_text == null)
        {
            SphereDataManager.SetNoVisitors(sphere_id);
            return;
        }

        JSONObject json = new JSONObject(json_text);

        if (json == null || json.type == JSONObject.Type.NULL)
        {
            SphereDataManager.SetNoVisitors(sphere_id);
            return;
        }

        int cnt = json.list.Count;
        if (cnt <= 0)
        {
            SphereDataManager.SetNoVisitors(sphere_id);
            return;
        }

        foreach (JSONObject roamer in json.list)
        {
            if (roamer == null)
            {
                continue;
            }

            WanderingWaldoData wanderData = new WanderingWaldoData();
            // Visitor id and owned id both come from the owned-variant id, and a name is kept only
            // for a positive owned id. Each visitor stays for the current share duration.
            wanderData.visitorID = JSONObject.LookupInt(roamer, "userownedvariantid");
            wanderData.variantID = JSONObject.LookupInt(roamer, "itemvariantid");
            wanderData.userID = JSONObject.LookupInt(roamer, "userid");
            wanderData.ownedID = JSONObject.LookupInt(roamer, "userownedvariantid");
            if (wanderData.ownedID > 0)
            {
                wanderData.name = JSONObject.Lookup(roamer, "name");
            }
            else
            {
                wanderData.name = null;
            }
            wanderData.duration = (int) DynamicCritterManager.Singleton.shareDuration;
            wanderData.released = false;

            // A visitor whose user record is not cached waits in wanderingWaldos until
            // VisitorUserDataReceived marks it; the record is requested here.
            UserData user_data = DatabaseManager.GetWaldoUserData(wanderData.userID);
            if (user_data != null)
            {
                wanderData.userDataLocal = true;
            }
            else
            {
                wanderData.userDataLocal = false;
                DatabaseManager.RetrieveWaldoUserData(wanderData.userID);
            }

            wanderingWaldos.Add(wanderData);
            SphereDataManager.ResetNoVisitors();
        }        
    }

    private IEnumerator UpdateVisitors()
    {
        while (true)
        {
            yield return new WaitForSeconds(getNewVisitorTimer);

            // Passes are skipped until the app and owned items are ready, and during the intro,
            // snapshots, the gallery, travel, or while loading the critter tank.
            if (!AppBase.Instance.Initialized() || !DatabaseManager.ownedItemsInited)
            {
                continue;
            }
            if (CameraManager.IsInIntroCamMode())
            {
                continue;
            }
            if (SnapshotSetup.takingSnapShot)
            {
                continue;
            }
            if (DynamicCritterManager.IsGalleryOpen() || CameraManager.IsInTravelCamera() || SphereManager.GetLoadingSphere() == DatabaseManager.CRITTER_TANK_SPHERE_ID)
            {
                continue;
            }

            // In each branch the check made last overwrites sphere_id, so it wins when both kinds
            // have room. With nativeHasPriority true the current sphere wins; otherwise a random
            // for-sale sphere does. The flag flips every pass, so the two alternate.
            nativeHasPriority = !nativeHasPriority;
            int sphere_id = -1;

            if (nativeHasPriority)
            {
                int max_non_native = DynamicCritterManager.GetCurrentSphereMaxNonNativeVisitorsPop();
                if (max_non_native > 0)
                {
                    int num_non_native_visitors = WaldoManager.NumNonNativeVisitorWaldos();
                    if (num_non_native_visitors < max_non_native)
                    {
                        sphere_id = SphereDataManager.GetRandomForSaleSphereIDForVisitors();
                    }
                }

                int max_native = DynamicCritterManager.GetCurrentSphereMaxNativeVisitorsPop();
                if (max_native > 0)
                {
                    int num_native_visitors = WaldoManager.NumNativeVisitorWaldos();
                    if (num_native_visitors < max_native)
                    {
                        sphere_id = SphereManager.GetCurrentSphere();
                    }
                }
            }
            else
            {
                int max_native = DynamicCritterManager.GetCurrentSphereMaxNativeVisitorsPop();
                if (max_native > 0)
                {
                    int num_native_visitors = WaldoManager.NumNativeVisitorWaldos();
                    if (num_native_visitors < max_native)
                    {
                        sphere_id = SphereManager.GetCurrentSphere();
                    }
                }

                int max_non_native = DynamicCritterManager.GetCurrentSphereMaxNonNativeVisitorsPop();
                if (max_non_native > 0)
                {
                    int num_non_native_visitors = WaldoManager.NumNonNativeVisitorWaldos();
                    if (num_non_native_visitors < max_non_native)
                    {
                        sphere_id = SphereDataManager.GetRandomForSaleSphereIDForVisitors();
                    }
                }
            }

            if (sphere_id > 0)
            {
                NetworkManager.Singleton.RequestVisitor(sphere_id, UserManager.MyUser.isGuest);
            }
        }
    }

    public static void UpdateWaldos( float dt )
    {
        // Nothing runs before the app and owned items are ready, while the sim is paused, during
        // snapshots, or in the whale or inspiration sphere.
        if (!AppBase.Instance.Initialized() || !DatabaseManager.ownedItemsInited || SimInstance.Instance.IsSimPaused() || SnapshotSetup.takingSnapShot || SphereManager.GetCurrentSphere() == DatabaseManager.JALAPAGOS_SPHERE_ID || SphereManager.GetCurrentSphere() == DatabaseManager.INSPIRATION_SPHERE_ID)
        {
            return;
        }

        if (!CameraManager.IsInTravelCamera() && SphereManager.GetCurrentSphere() != DatabaseManager.CRITTER_TANK_SPHERE_ID)
        {
            // Visitors whose user data is local become tracked entries once, and
            // VisitingCritterArrived fires with the variant, user and owned id.
            for (int roam_index = 0; roam_index < wanderingWaldos.Count; roam_index++)
            {
                WanderingWaldoData wanderData = wanderingWaldos[roam_index];
                if (wanderData == null)
                {
                    continue;
                }
                if (!wanderData.userDataLocal)
                {
                    continue;
                }

                if (!wanderData.released)
                {
                    AddAWaldo(wanderData.variantID, wanderData.ownedID, wanderData);
                    if (WaldoManager.VisitingCritterArrived != null) {
                        WaldoManager.VisitingCritterArrived.Invoke(wanderData.variantID, wanderData.userID, wanderData.ownedID);
                    }
                    wanderData.released = true;
                }
            }
        }

        for (int index = 0; index < waldos.Count; index++)
        {
            WaldoTrackingData waldoTrack = waldos[index];
            if (waldoTrack == null || waldoTrack.waldoData == null)
            {
                continue;
            }

            // Entries already in the sim count down their lifetime. At zero the critter leaves
            // once, guarded by _marked, and visitors fire VisitingCritterLeft. An entry whose sim
            // index yields no critter does not count down.
            if (waldoTrack.waldoData.masterIndex != -1)
            {
                //finished waldo
                CritterInfo critter = SimInstance.Instance.GetCritterInfoFromIndex(waldoTrack.waldoData.masterIndex); 
                if (critter == null)
                {
                    continue;
                }

                if (critter != null && critter.waldoData != null)
                {
                    waldoTrack.waldoData.totalLifeTime -= dt;

                    if (waldoTrack.waldoData.totalLifeTime <= 0 && !waldoTrack._marked)
                    {
			            SimInstance.Instance.LeaveScene(critter, false, -1, false);
                        waldoTrack._marked = true;
                        if (waldoTrack.waldoData.isWanderer && WaldoManager.VisitingCritterLeft != null)
                        {
                            WaldoManager.VisitingCritterLeft.Invoke(waldoTrack.variantID, waldoTrack.wanderingData.userID, waldoTrack.wanderingData.ownedID);
                        }
                    }
                }
            }
            else
            {
                // Entries not yet in the sim are queued once their show delay runs out; with the 0
                // delay from AddAWaldo, that happens on the first update.
                if (waldoTrack.released)
                {
                    continue;
                }

                waldoTrack.showDelay -= dt;

                if (waldoTrack.showDelay <= 0f)
                {
                    DynamicCritterManager.QueueUpCritter(waldoTrack.variantID, waldoTrack.ownedID, 1, waldoTrack.waldoData, false);
                    waldoTrack.released = true;
                }
            }
        }

        if (TimesSquareManager.isTimesSquare || SphereManager.GetCurrentSphere() == DatabaseManager.CRITTER_TANK_SPHERE_ID)
        {
            return;
        }

        // At most one system roamer is added per call. That happens only while system roamers plus
        // non-native visitors stay below the sphere's non-native cap and no intro, fade, loading
        // or travel is under way.
        int max_non_native = DynamicCritterManager.GetCurrentSphereMaxNonNativePop();
        if (max_non_native > 0)
        {
            int num_system_waldos = NumSystemWaldos();
            int num_non_native_visitors = WaldoManager.NumNonNativeVisitorWaldos();
            if ((num_system_waldos + num_non_native_visitors) < max_non_native && !CameraManager.IsInIntroCamMode() && !GUIMasterManager.IsCameraFadeActive() && 
                !SphereManager.IsLoadingSphere() && !CameraManager.IsInTravelCamera())
            {
                int variant_id = DatabaseManager.GetRandomNonNativeVariant();
                if (variant_id != -1)
                {
                    AddAWaldo(variant_id, -1, null);
                }
            }
        }
    }
    #endregion
}
