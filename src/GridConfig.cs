using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One board of a seed. "cells" lists the rows from row 0 (the bottom) up, each a list of cells
/// from column 0; a null cell is a hole. The optional "borders" (walls between cells, keyed by the
/// sums of the two cells' rows and columns), "nozzles" (bubble nozzles outside the board),
/// "water" (the water level), "camera" (camera points), "maxHoney" and "maxFlyMob" are kept for
/// GridModel. The collections are those the cells hold.
/// </summary>
public class GridConfig
{
    public int id;

    public List<List<CellConfig>> cells;

    public List<CollectionConfig> collections;

    public MTJSONObject borders;

    public MTJSONObject nozzles;

    public MTJSONObject water;

    public MTJSONObject camera;

    public int maxHoneyNum;

    public int maxActiveFlyMobNum;

    public GridConfig(Dictionary<string, MTJSONObject> json)
    {
        if (json.ContainsKey("id"))
        {
            id = json["id"].i;
        }
        cells = new List<List<CellConfig>>();
        collections = new List<CollectionConfig>();
        List<MTJSONObject> rows = json["cells"].list;
        for (int row = 0; row < rows.Count; row++)
        {
            List<MTJSONObject> rowData = rows[row].list;
            List<CellConfig> rowCells = new List<CellConfig>(rowData.Count);
            for (int col = 0; col < rowData.Count; col++)
            {
                CellConfig cell = null;
                if (rowData[col].isDict)
                {
                    cell = new CellConfig(row, col, rowData[col]);
                    if (cell.collection != null)
                    {
                        collections.Add(cell.collection);
                    }
                }
                rowCells.Add(cell);
            }
            cells.Add(rowCells);
        }
        json.TryGetValue("borders", out borders);
        json.TryGetValue("nozzles", out nozzles);
        json.TryGetValue("water", out water);
        json.TryGetValue("camera", out camera);
        if (json.ContainsKey("maxHoney"))
        {
            maxHoneyNum = json["maxHoney"].i;
        }
        if (json.ContainsKey("maxFlyMob"))
        {
            maxActiveFlyMobNum = json["maxFlyMob"].i;
        }
    }

    public MTJSONObject GetJsonData()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Add("id", id);
        MTJSONObject rows = MTJSONObject.CreateList();
        for (int i = 0; i < cells.Count; i++)
        {
            MTJSONObject rowData = MTJSONObject.CreateList();
            for (int j = 0; j < cells[i].Count; j++)
            {
                rowData.Add(cells[i][j] == null ? null : cells[i][j].GetJsonData());
            }
            rows.Add(rowData);
        }
        json.Add("cells", rows);
        if (borders != null)
        {
            json.Add("borders", borders);
        }
        if (nozzles != null)
        {
            json.Add("nozzles", nozzles);
        }
        if (water != null)
        {
            json.Add("water", water);
        }
        if (camera != null)
        {
            json.Add("camera", camera);
        }
        if (maxHoneyNum != 0)
        {
            json.Add("maxHoney", maxHoneyNum);
        }
        if (maxActiveFlyMobNum != 0)
        {
            json.Add("maxFlyMob", maxActiveFlyMobNum);
        }
        return json;
    }
}
