/*
 * Sets the given filter mode and anisotropy 16 on every texture loaded from Resources "_GRAPHIC/".
 */
using UnityEngine;

public class VisualManager : MonoBehaviour
{
    public void Apply_FilteringMode(FilterMode _filterMode)
    {
        Texture[] _textures = Resources.LoadAll<Texture>("_GRAPHIC/");

        foreach (Texture _texture in _textures)
        {
            _texture.anisoLevel = 16;
            _texture.filterMode = _filterMode;
        }
    }
}
