/*
 * Holds a CollectionModel on a Unity component through a get/set property.
 */
using UnityEngine;
using QuabeRex;

public class Collection : MonoBehaviour
{
    private CollectionModel _model;

    public CollectionModel model
    {
        get
        {
            return _model;
        }
        set
        {
            _model = value;
        }
    }
}
