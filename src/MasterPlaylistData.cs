/*
 * Groups playlist IDs under one master ID with an all-local flag.
 */
using System.Collections.Generic;

public class MasterPlaylistData
{
    public int masterID;
    public bool allLocal;
    public List<int> playlistIDs;
}
