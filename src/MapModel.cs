/*
 * Reads a map's id and its first and last node ids from a parsed JSON config. It derives the node
 * count from them and passes the node list to InitNodes.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class MapModel
{    
	#region properties
	public int id;
	public int startID;
	public int endID;
	/// <summary>
	/// Computed in the constructor as endID - startID + 1, counting both ends. For example, start
	/// 101 and end 150 give 50.
	/// </summary>
	public int nodesCount;

	public int currentLV;

    public static MapModel Instance
    {
        get; private set;
    }
	#endregion

	#region ctor
	// constructor
	public MapModel(Dictionary<string, MTJSONObject> conf)
    {
		//map id
		id = conf["id"].i;
        //start id
		startID = conf["start"].i;
		//end id
		endID = conf["end"].i;	
		//calculate number of nodes
		nodesCount = endID - startID + 1;

		//nodes
		InitNodes(conf["nodes"].list);
    }
	#endregion

	#region private methods
	private void InitNodes(List<MTJSONObject> nodeList)
	{	
	}
	#endregion
}
