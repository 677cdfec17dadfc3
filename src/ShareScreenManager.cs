/*
 * Builds an offscreen share image. Init creates a root object holding a disabled orthographic
 * camera and a ShareCanvas prefab filled with the score and current skin. RenderImageWrapper
 * renders that camera into a 1080x1920 render texture and copies its centred 926x622 area into a
 * texture passed to the callback. The texture is static, so each RenderImageWrapper call destroys
 * the texture handed out before.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShareScreenManager : MonoBehaviour
{
    private float height;
    private float width;
    private Camera _camera;
    private GameObject canvas;

    public static ShareScreenManager Init(int score)
    {
        GameObject shareScreenManager = new GameObject("ShareScreenManager");
        shareScreenManager.transform.position = new Vector3(-200, 0);
        ShareScreenManager ssm = shareScreenManager.AddComponent<ShareScreenManager>();
        ssm.width = 1080;
        ssm.height = 1920;
        ssm._camera = ssm.GenerateCamera();

        ssm.canvas = ssm.GenerateCanvasObj(shareScreenManager, ssm._camera, score);

        return ssm;
    }

    public void RenderImageWrapper(Action<Texture2D> callback)
    {
        if (texture != null)
        {
            Destroy(texture);
            texture = null;
        }
        StartCoroutine(RenderImage(callback));
    }
    
    static Texture2D texture = null;
    public IEnumerator RenderImage(Action<Texture2D> callback)
    {
        yield return new WaitForEndOfFrame();
        int textureWidth = 926;
        int textureHeight = 622;

        RenderTexture rt = new RenderTexture((int)width, (int)height, 24);
        _camera.targetTexture = rt;
        texture = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, false);
        _camera.Render();
        RenderTexture.active = rt;
        // Centres the crop: x = 1080/2 - 926/2 = 77 and y = 1920/2 - 622/2 = 649, read from the
        // active render texture.
        texture.ReadPixels(new Rect(width / 2 - textureWidth / 2, height / 2 - textureHeight / 2, textureWidth, textureHeight), 0, 0);
        // The camera target and the active render texture are both reset before the render texture
        // is destroyed, so neither still points at it.
        _camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        // Apply uploads the pixels just read; without it the texture would not show them.
        texture.Apply();
        yield return new WaitForEndOfFrame();
        callback(texture);
    }

    private GameObject GenerateCanvasObj(GameObject rootObj, Camera cameraObj, int score)
    {
        GameObject go = (GameObject)Instantiate(Resources.Load("ShareScreen/ShareCanvas"), new Vector3(0, 0, 0), Quaternion.identity);
        go.transform.SetParent(rootObj.transform, false);
        go.transform.localPosition = Vector3.zero;
        go.GetComponent<Canvas>().worldCamera = cameraObj;
        go.GetComponent<ShareCanvas>().ScoreText.text = score.ToString();
        go.GetComponent<ShareCanvas>().Skin.sprite = GameServices.GetSkinManager().GetSkin();
        return go;
    }

    private Camera GenerateCamera()
    {
        GameObject go = new GameObject("Screenshot Camera");
        go.tag = "Untagged";
        Camera c = go.AddComponent<Camera>();
        // Disabled so it draws only when RenderImage calls Render itself.
        c.enabled = false;
        c.depth = -1;
        c.orthographic = true;
        c.clearFlags = CameraClearFlags.Color;
        c.backgroundColor = new Color32(0, 0, 0, 0);
        c.orthographicSize = 5f;
        go.transform.SetParent(transform, false);
        // One unit in front of the canvas, which sits at the root's origin, looking along +z.
        go.transform.localPosition = new Vector3(0, 0, -1);
        c.rect = new Rect(0, 0, 1, 1);
        return c;
    }
}
