/*
 * Holds one GUIStyle on a component, editable in the inspector.
 */
using UnityEngine;

public class SingleGUIStyle : MonoBehaviour
{
    public GUIStyle style;	
}
