/*
 * A keyboard slot holding at most one key. Assigning a key reparents it under the slot without
 * keeping its world position, and assigning null only forgets the key.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Slot : MonoBehaviour
{
    private KemoKey containedKey;

    public KemoKey Key
    {
        get
        {
            return containedKey;
        }
        set
        {
            containedKey = value;
            if(containedKey != null)
			{
                containedKey.transform.SetParent(this.transform, false);
            }           
        }
    }

    public bool HasKey
    {
        get
        {
            return containedKey != null;
        }
    }
}
