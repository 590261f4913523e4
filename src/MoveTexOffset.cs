/*
 * Scrolls one material's texture offset over time by adding to a running UV offset each frame.
 */
using UnityEngine;

public class MoveTexOffset : MonoBehaviour {

    public int materialIndex = 0;
    public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
    public string textureName = "_MainTex";

    private Renderer renderer;

    Vector2 uvOffset = Vector2.zero;

    void LateUpdate() 
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        // The host skips this while its player is in a different scene from this object.
        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene)
        {
            return;
        }

        renderer = GetComponent<Renderer>();
        // The offset keeps growing while the renderer is disabled. For example, a rate of (1, 0)
        // over 2 s adds (2, 0).
        uvOffset += ( uvAnimationRate * Time.deltaTime );
        if( renderer.enabled )
        {
            // materialIndex must be within the renderer's materials array.
            renderer.materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
        }
    }
}
