/*
 * Holds one message parsed from a JSON object. The constructor reads id, name, description and
 * type from the top level, and subtype and the complete flag from the nested metadata object. It
 * also reads progress and an optional progress metadata object from a nested progress object.
 * Status, callback, priority, layout and the additional data slots are not read from JSON and keep
 * their defaults until callers assign them. Progress can later be changed in place, and its
 * metadata replaced by small one-key JSON objects.
 */
using UnityEngine;
using System.Collections;

public class MessageInfo
{
  private int id;
  private string missionType;
  private string missionSubType;
  private string title;
  private string description;
  private JSONObject metadata;
  private MessageStatus status;
  private MessageManager.MessageCallbackFunc messageCallback;
  private bool canComplete;
  private JSONObject additionalJSONData;
  private Hashtable additionalHashtableData;
  private string additionalStringData;
  private int additionalIntData;
  private MessagePriorityLevel priority;
  /// <summary>
  /// Layout values are never filled by the constructor; they stay 0 until set through the
  /// properties.
  /// </summary>
  private float width;
  private float height;
  private float xPos, yPos;
  private int progress;
  private JSONObject progressMetadata;

  public MessageInfo(JSONObject obj)
  {
    // On null input the constructor only logs and returns, so every field keeps its default: 0 for
    // numbers, false for the flag and null for strings and JSON, including the subtype.
    if (obj == null)
    {
      DebugDisplay.AddDebugText("MESSAGE JSON OBJ IS NULL");
      return;
    }

    id = JSONObject.LookupInt(obj, "id");
    title = JSONObject.Lookup(obj, "name");
    description = JSONObject.Lookup(obj, "description");

    missionType = JSONObject.Lookup(obj, "type");

    metadata = obj.GetField("metadata");
    missionSubType = JSONObject.Lookup(metadata, "subtype");
    // The subtype becomes an empty string when the lookup yields null, so callers can compare it
    // without a null check.
    if (missionSubType == null)
    {
      missionSubType = "";
    }
    canComplete = JSONObject.LookupBool(metadata, "complete");

    JSONObject progressField = obj.GetField("progress");
    if (progressField != null)
    {
      progress = JSONObject.LookupInt(progressField, "progress");

      progressMetadata = progressField.GetField("metadata");
      // Only an object-typed progress metadata is kept; a string or array found under metadata is
      // dropped to null.
      if (progressMetadata != null && progressMetadata.type != JSONObject.Type.OBJECT)
      {
        progressMetadata = null;
      }
    }
    else
    {
      progress = 0;
      progressMetadata = null;
    }    
  }

  // accessors
  public int ID { get { return id;}}
  public string MissionType { get { return missionType;}}
  public string MissionSubType { get { return missionSubType;}}
  public string Title { get { return title;}}
  // note: description can now be set from master if necessary
  public string Description { get { return description;} set { description = value;}}
  public JSONObject Metadata { get { return metadata;}}
  public MessageStatus Status { get { return status;} set { status = value;}}
  public MessageManager.MessageCallbackFunc MessageCallback { get { return messageCallback;} set { messageCallback = value;}}
  public bool CanComplete { get { return canComplete;}}
  public JSONObject AdditionalJSONData { get { return additionalJSONData;} set { additionalJSONData= value;}}
  public Hashtable AdditionalHashtableData { get { return additionalHashtableData;} set { additionalHashtableData = value;}}
  public string AdditionalStringData { get { return additionalStringData;} set { additionalStringData= value;}}
  public int AdditionalIntData { get { return additionalIntData;} set { additionalIntData= value;}}
  public MessagePriorityLevel Priority { get { return priority;} set { priority= value;}}
  public float Width { get { return width;} set { width= value;}}
  public float Height { get { return height;} set { height= value;}}
  public float XPos { get { return xPos;} set { xPos= value;}}
  public float YPos { get { return yPos;} set { yPos= value;}}
  public int Progress{ get { return progress;}}
  // note: adding set access to affect this INTERNALLY...
  //  - external and internal metadata will be served differently (json from file only loads at beginning)
  //  - external can never be overriden by anything from the live service, but must still be formatted correctly
  //  - internal can be overriden by data from livemsg
  public JSONObject ProgressMetadata{ get { return progressMetadata;} set { progressMetadata = value;}}

  /// <summary>
  /// Adds one with no upper bound; nothing here resyncs the value with the server.
  /// </summary>
  public void IncrementProgress()
  {
    progress++;
  }

  public void SetProgress(int newProgressVal)
  {
    progress = newProgressVal;
  }

  public void SetProgressMetaData(int setLink)
  {
    // Replaces any existing progress metadata, including one parsed in the constructor. The number
    // is embedded as a quoted string, so setLink 7 yields {"setselectedid":"7"} and readers get
    // text, not a number.
    progressMetadata = new JSONObject("{\"setselectedid\":\"" + setLink + "\"}");
  }

  public void SetTrackerMetaData(int val)
  {
    // Builds the same one-key shape under trackingval, so val 3 gives {"trackingval":"3"}, again
    // stored as a string.
    progressMetadata = new JSONObject("{\"trackingval\":\"" + val + "\"}");
  }
}
