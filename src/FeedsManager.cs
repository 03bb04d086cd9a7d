/*
 * Keeps a table of named feeds, rebuilt from the user's data when it loads, and polls each feed's
 * URL on its own interval. Start subscribes to the user-loaded event, and SetDefaultFeeds replaces
 * the table and raises FeedsChanged. Update sends at most one request per feed at a time, puts
 * returned messages at the front of that feed's list and trims each list to Constants.MaxMessages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FeedsManager : SingletonBehaviour<FeedsManager> {
    public Hashtable feeds = new Hashtable();
    public List<Hashtable> simEvents = new List<Hashtable>();
    public GenericDelegate FeedsChanged;

    static FeedsManager() {
        SingletonBehaviour<FeedsManager>.IsCreateInstance = true;
    }

    public void OnUserDataLoaded(UserData oldUser, UserData newUser) {
        SetDefaultFeeds(newUser);
    }

    public void SetDefaultFeeds(UserData user) {
        // Clearing first matters because Hashtable.Add throws on a duplicate key, so a second user
        // load would otherwise fail on "System".
        feeds.Clear();

        string personalURL = NetworkManager.GetAPIURL ("feed", user.urls);
        if (personalURL != null) {
            feeds.Add("Personal", new Feed("Personal", personalURL, 60));
        }

        Feed systemEventsFeed = new Feed("System", NetworkManager.GetAPIURL ("systemEvents", null), 600);
        // The System feed sends no createdSince, so each poll, every 600 seconds, fetches its full
        // list again.
        systemEventsFeed.onlyGetNewEvents = false;
        feeds.Add("System", systemEventsFeed);
        if (NetworkManager.newApi != null) {
            string publicFeed = NetworkManager.GetAPIURL ("publicfeed", null);
            if (publicFeed != null) {
                feeds.Add("Public", new Feed("Public", publicFeed, 60));
            }
        }

        // An interval of -1 fails the greater-than-zero check in Update, so this feed is never
        // polled and its null URL is never requested.
        feeds.Add("Sim", new Feed("Sim", null, -1));

        if (FeedsChanged != null)
            FeedsChanged();
    }

    public void Start () {
        UserManager.Singleton.MyUserDataLoaded += OnUserDataLoaded;
    }

    public void Update () {
        foreach (Feed feed in feeds.Values) {
            if (!feed.requestInFlight) {
                if (feed.updateInterval > 0 && Time.time > feed.lastUpdateTime + feed.updateInterval) {
                    // Set before sending, so later frames skip this feed until the callback clears
                    // the flag. The callback clears it even on a network error.
                    feed.requestInFlight = true;

                    string urlParams = string.Empty;

                    if (feed.queryOptions.Count > 0) {
                        foreach (DictionaryEntry option in feed.queryOptions) {
                            // Every option gets a trailing '&'. For example, limit=20 with
                            // createdSince T gives "?limit=20&createdSince=T".
                            urlParams += option.Key + "=" + option.Value + "&";
                        }
                    }

                    if (feed.onlyGetNewEvents) {
                        // The first poll uses the current server time, so only events created
                        // after that poll are fetched.
                        if (feed.createdSince == null) {
                            feed.createdSince = NetworkManager.GetServerTimeString(NetworkManager.ServerTimeAsDateTime);
                        }

                        urlParams += "createdSince="+feed.createdSince;
                    }

                    // The callback captures this local, so it updates the feed this request was
                    // sent for.
                    Feed currentFeed = feed;
                    string url = feed.url+(urlParams.Length > 0?"?"+urlParams:string.Empty);
                    HTTP.Request feedRequest = new HTTP.Request("get", url);
                    feedRequest.Send(delegate (HTTP.Request request) {
                        currentFeed.requestInFlight = false;
                        if (NetworkManager.Singleton.NetworkError(request, false))
                            return;

                        ArrayList arr = request.response.Array;
                        if (arr != null && arr.Count > 0) {
                            if (((Hashtable)arr[0])["createdAt"] != null) {
                                // The first entry's createdAt becomes the cutoff for the next
                                // poll.
                                currentFeed.createdSince = (string)((Hashtable)arr[0])["createdAt"];
                            }

                            // Inserting at index 0 puts the new batch, in response order, ahead of
                            // the older messages, which the trim below drops first.
                            currentFeed.messages.InsertRange(0, (arr).Cast <Hashtable>().ToList());

                            if (currentFeed.GotNewMessages != null) {
                                currentFeed.GotNewMessages();
                            }
                        }

                    });
                    // Set when the request is sent, not when it returns, so the interval runs from
                    // send to send.
                    feed.lastUpdateTime = Time.time;
                }
            }
            // Runs every frame for every feed, including Sim. It removes all entries past index
            // MaxMessages.
            if (feed.messages.Count > Constants.MaxMessages) {
                feed.messages.RemoveRange(Constants.MaxMessages, feed.messages.Count-Constants.MaxMessages);
            }
        }
    }
}
