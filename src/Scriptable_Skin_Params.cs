/*
 * Serializable data groups for character appearance. They cover per-part skin textures under a
 * tag, eye and mouth textures per expression, and min-max ranges for body colour, shape weights
 * and voice pitch. Each Vector2 range holds the minimum in x and the maximum in y.
 */
using System;
using UnityEngine;

// Instead of passing skins from facepanel to character, we will pass
// the groups from each list from here->

[Serializable] public class SkinTextureGroup
{
    public string _textureGroupTag = "new texture group";

    public Texture _headTexture;
    public Texture _bodyTexture;
    public Texture _legTexture;
    public Texture _tailTexture;
    public Texture _earTexture;
    public Texture _hairTexture;
}

[Serializable] public class EyeTextureGroup
{
    /// <summary>
    /// Five gaze directions, three expressions and a closed state, each as a separate texture.
    /// </summary>
    public Texture _center; // normal
    public Texture _up;
    public Texture _down;
    public Texture _left;
    public Texture _right;
    
    public Texture _hurt;
    public Texture _happy;
    public Texture _pissed;

    public Texture _closed;
}

[Serializable] public class MouthTextureGroup
{
    /// <summary>
    /// Open and closed states plus the same three expressions as the eye group.
    /// </summary>
    public Texture _closed; // normal
    public Texture _open;
    
    public Texture _hurt;
    public Texture _happy;
    public Texture _pissed;
}

[Serializable] public class CharacterParamsGroup
{
    [Header("Color")]
    public Sprite _bodyHueSliderSprite = null;
    public Sprite _miscHueSliderSprite = null;
    
    // ---
    [Space]
    public Vector2 _bodyHueRange = new Vector2(0f, 360f);
    /// <summary>
    /// The brightness minimum is negative, so values in this range can darken as well as lighten;
    /// hue spans 0 to 360.
    /// </summary>
    public Vector2 _bodyBrightnessRange = new Vector2(-0.35f,0.1f);
    public Vector2 _bodyContrastRange = new Vector2(0.75f, 1.45f);
    public Vector2 _bodySaturationRange = new Vector2(0f, 2f);
    
    /// <summary>
    /// Head width, height and width are narrow ranges around 1. The others are wider spans, such as
    /// belly from -20 to 120.
    /// </summary>
    [Header("Weights")]
    public Vector2 _headWidthRange = new Vector2(0.95f, 1.15f);
    public Vector2 _headModRange = new Vector2(0f, 100f);
    public Vector2 _heightRange = new Vector2(0.95f, 1.055f);
    public Vector2 _widthRange = new Vector2(0.95f, 1.15f);
    public Vector2 _torsoRange = new Vector2(-10f, 105f);
    public Vector2 _boobRange = new Vector2(-20f, 100f);
    public Vector2 _armRange = new Vector2(-5f, 105f);
    public Vector2 _bellyRange = new Vector2(-20f, 120f);
    public Vector2 _bottomRange = new Vector2(-50f, 100f);

    /// <summary>
    /// The pitch range runs from 0.6 to 1.25.
    /// </summary>
    [Header("Audio")]
    public Vector2 _pitchRange = new Vector2(0.6f, 1.25f);
}
