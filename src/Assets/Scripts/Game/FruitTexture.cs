/*
 * A serializable holder of one texture, so Unity can store lists of it on components.
 */
using UnityEngine;

[System.Serializable]
public class FruitTexture
{
    public Texture tex;
}
