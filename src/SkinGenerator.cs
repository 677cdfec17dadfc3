/*
 * Asset that lists skins, each with an id, sprite, price and particle color.
 */
using UnityEngine;

public class SkinGenerator : ScriptableObject {
  public SkinData[] skinData;

  [System.Serializable]
  public struct SkinData {
    public int id;
    public Sprite sprite;
    public int price;
    public Color particleColor;
  }
}
