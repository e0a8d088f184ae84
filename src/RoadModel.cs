/*
 * Holds a road as an ordered linked list of node models.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class RoadModel
{
	public LinkedList<RoadNodeModel> roadNodes = new LinkedList<RoadNodeModel>();
}
