/*
 * Fills the scroll panel with one button per objective prefab held by the level editor. Each
 * button shows that prefab's sprite and gets a PieceButton that spawns that prefab.
 */
using UnityEngine;
using UnityEngine.UI;


public class ObjectiveTab : MonoBehaviour
{
  public GameObject scroolPanel;
  public GameObject buttonPrefab;
  private GameObject[] objectivePrefabs;

  public void Start()
  {
    objectivePrefabs = LevelEditor.Instance().objectivePrefabs;
    CreateButtons();
  }

  private void CreateButtons()
  {
    for (int i = 0; i < objectivePrefabs.Length; i++)
    {
      GameObject go = Instantiate(buttonPrefab);
      go.transform.parent = scroolPanel.transform;
      go.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
      // Setting transform.parent keeps the world scale, so local scale is reset to one to match
      // the panel.
      go.transform.localScale = Vector3.one;
      go.GetComponentInChildren<Image>().sprite = objectivePrefabs[i].GetComponentInChildren<SpriteRenderer>().sprite;
      var pb = go.AddComponent<PieceButton>();
      pb.SetPrefab(objectivePrefabs[i]);
    }
  }
}
