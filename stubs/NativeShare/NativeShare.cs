// Stand-in for the native share-sheet plugin (NativeShare.ShareImage): keeps the shared textures.
using System.Collections.Generic;
using UnityEngine;

public static class NativeShare
{
    public static readonly List<Texture2D> StandInShared = new List<Texture2D>();

    static NativeShare()
    {
        StandIn.Resetting += () => StandInShared.Clear();
    }

    public static void ShareImage(Texture2D texture)
    {
        StandInShared.Add(texture);
    }
}
