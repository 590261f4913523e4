/*
 * Abstract Unity component base holding a name text label, an integer ID and a highlight flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public abstract class ListDataEntry : MonoBehaviour
{
    [Header("List Data Entry")]
    public Text _dataNameText = null;
    public int _dataID = 0;
    public bool _isHighlighted = false;
}
