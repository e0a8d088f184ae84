/*
 * Plain data holder for a start prop's type, name and price.
 */
using UnityEngine;
using QuabeRex.Utils;

public class StartPropConfig
{
    public StartPropType type;
    public string name;
    public float price;

    public StartPropConfig()
    {

    }
}
