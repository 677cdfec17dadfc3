/*
 * Builds the piece palette: one 100×100 button per piece prefab from the level editor, placed in
 * the scroll panel. Each button copies the prefab's sprite and gets a PieceButton that spawns that
 * prefab.
 */
using UnityEngine;
using UnityEngine.UI;


public class PieceTab : MonoBehaviour
{
  public GameObject scroolPanel;
  public GameObject buttonPrefab;
  private GameObject[] piecePrefabs;

  public void Start()
  {
    piecePrefabs = LevelEditor.Instance().piecePrefabs;
    CreateButtons();
  }

  private void CreateButtons()
  {
    for (int i = 0; i < piecePrefabs.Length; i++)
    {
      GameObject go = Instantiate(buttonPrefab);
      go.transform.parent = scroolPanel.transform;
      go.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
      // Reparenting keeps the world scale, so the scale is reset here to sit correctly in the
      // panel.
      go.transform.localScale = Vector3.one;
      go.GetComponentInChildren<Image>().sprite = piecePrefabs[i].GetComponentInChildren<SpriteRenderer>().sprite;
      var pb = go.AddComponent<PieceButton>();
      pb.SetPrefab(piecePrefabs[i]);
    }
  }
}
