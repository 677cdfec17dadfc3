/*
 * Serializable map from a skin id to a per-skin bool flag.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class SkinSaveData {
  public Dictionary<int, bool> savedData = new Dictionary<int, bool>();
}
