/*
 * A palette button that spawns its prefab at the origin on pointer down, as long as it is
 * clickable and gravity is off. The new object is published as a PIECE_GENERATED event for the
 * level editor.
 */
using System.Collections.Generic;
using BrataRen.Framework.Bridge;
using UnityEngine;
using UnityEngine.EventSystems;

public class PieceButton : MonoBehaviour, IPointerDownHandler
{
  public GameObject prefab;
  private bool clickable = true;

  public void SetPrefab(GameObject p)
  {
    prefab = p;
  }

  public void SetClickable(bool b)
  {
    clickable = b;
  }

  public void OnPointerDown(PointerEventData eventData)
  {
    if (clickable && !LevelEditor.Instance().IsGravityOn())
    {
      // The "piece" key must match what LevelEditor.OnButtonClick reads.
      var newParam = new Dictionary<string, object>();
      newParam.Add("piece", Instantiate(prefab, Vector3.zero, Quaternion.identity));

      EventBridge<LevelEditorEvent>.PublishEvent(LevelEditorEvent.PIECE_GENERATED, newParam);
    }
  }

}
