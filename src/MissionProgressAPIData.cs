/*
 * Plain data holder: public fields only, with no methods or validation.
 */
using UnityEngine;
using Ese.Data;
using Ese.Utility.Data;

public class MissionProgressAPIData {
    public bool active;
    public int id;
    public int progress;
    public bool complete;
    public JSONObject metadata;
}
