/*
 * Runs an in-scene level editor. A piece spawned by a tab button arrives through the
 * PIECE_GENERATED event, gets a tint, is added to the tracked list and is held at once. Each frame
 * while gravity is off, a click picks up an existing piece and a held piece follows the mouse on a
 * quarter-unit grid until the button is released. Keys delete, rotate, mirror or resize the held
 * piece, toggle a physics preview, and save or load the layout as JSON. Saving, the gravity toggle
 * and loading all work from the same pieces list.
 */
using System.Collections.Generic;
using UnityEngine;
using BrataRen.Framework.Bridge;
using Newtonsoft.Json;

public class LevelEditor : MonoBehaviour
{
  /// <summary>
  /// Grid cells per world unit: Drag snaps to steps of 1/scaleFactor, and Awake derives the resize
  /// step from it.
  /// </summary>
  private float scaleFactor = 4f;

  public GameObject[] objectivePrefabs;
  public GameObject[] piecePrefabs;

  /// <summary>
  /// The held piece; null means nothing is selected, and each edit key checks it before acting.
  /// </summary>
  private Piece piece;

  /// <summary>
  /// Every piece in the level; this list, not the scene hierarchy, decides what is saved, simulated
  /// and cleared.
  /// </summary>
  private List<Piece> pieces;

  public bool isGravity;

  public string levelFilePath = "level.json";

  private float incValue;

  private static LevelEditor instance;

  /// <summary>
  /// Set in Awake, so this returns null until the editor has woken; ObjectiveTab and PieceTab read
  /// it in Start.
  /// </summary>
  public static LevelEditor Instance()
  {
    return instance;
  }

  private void Awake()
  {
    instance = this;
    pieces = new List<Piece>();
    EventBridge<LevelEditorEvent>.AddListener(LevelEditorEvent.PIECE_GENERATED, OnButtonClick);
    // With scaleFactor 4 this is 1/4*2 = 0.5, so each arrow press changes scale by two grid cells.
    incValue = 1f / scaleFactor * 2;
  }

  public void OnButtonClick(Dictionary<string, object> parameters)
  {
    // The spawned object becomes the held piece, so the next Update drags it straight away.
    piece = ((GameObject)parameters["piece"]).GetComponent<Piece>();

    // All three channels get the same value in 0.2–1.0, giving a grey; the tint is not saved, so
    // OpenLevel picks a new one.
    float fillColor = Random.Range(0.2f, 1.0f);
    piece.GetComponentInChildren<SpriteRenderer>().color = new Color(fillColor, fillColor, fillColor);

    pieces.Add(piece);
    Debug.Log(pieces.Count);
  }

  public bool IsGravityOn()
  {
    return isGravity;
  }

  // Update is called once per frame
  private void Update()
  {
    // While the physics preview runs, picking and dragging stop, but keys are still read so G can
    // end the preview.
    if (!isGravity)
    {
      if (piece == null)
      {
        Hold();
      }
      else
      {
        Drag();
      }
    }
    KeyboardFunctions();

  }

  private void Hold()
  {
    if (Input.GetMouseButtonDown(0))
    {
      RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

      // If the collider hit has no Piece component, piece stays null and nothing is held.
      if (hit)
        piece = hit.transform.GetComponent<Piece>();
    }
  }

  private void Drag()
  {

    Vector3 mouseVector = Camera.main.ScreenToWorldPoint(Input.mousePosition);

    Vector3 mousePosition = new Vector3(mouseVector.x, mouseVector.y, 0);

    // Draw Only integers: 4*x, 4*y | To detect if its not on mesh

    mousePosition = new Vector3(Mathf.Round(mouseVector.x * scaleFactor) / scaleFactor, Mathf.Round(mouseVector.y * scaleFactor) / scaleFactor, 0);
    // Snap example: mouse x 1.37 gives 1.37*4 = 5.48, which rounds to 5, and 5/4 = 1.25.
    piece.transform.position = mousePosition;

    // Release is checked after moving, so the piece keeps its last snapped position.
    if (Input.GetMouseButtonUp(0))
    {
      Drop();
    }
  }

  private void Drop()
  {
    piece = null;
  }

  //Edit:

  private void KeyboardFunctions()
  {
    DeleteControl();
    RotateControl();
    MirrorControl();
    SizeControl();
    GravityControl();
    SaveLevelToFile();
    LoadLevelFromFile();
  }

  private void LoadLevelFromFile()
  {
    if (Input.GetKeyDown(KeyCode.L))
    {
      LoadLevel(System.IO.File.ReadAllText(levelFilePath));
    }
  }

  private void SaveLevelToFile()
  {
    if (Input.GetKeyDown(KeyCode.S))
    {
      System.IO.File.WriteAllText(levelFilePath, SaveLevelData());
    }
  }

  private void GravityControl()
  {
    if (Input.GetKeyDown(KeyCode.G))
    {
      if (!isGravity)
      {
        // The layout is saved before physics moves anything, so turning gravity off can put it
        // back.
        PlayerPrefs.SetString("savedLevelData", SaveLevelData());
        for (int i = 0; i < pieces.Count; i++)
        {
          pieces[i].GetComponent<Rigidbody2D>().isKinematic = false;
        }
      }
      else
      {
        // Restoring destroys the simulated pieces and builds new ones from the prefabs at the
        // saved layout.
        LoadLevel(PlayerPrefs.GetString("savedLevelData"));
      }
      isGravity = !isGravity;
    }
  }

  private void SizeControl()
  {
    if (Input.GetKeyDown(KeyCode.RightArrow))
    {
      if (piece != null)
      {
        var scale = piece.transform.localScale;
        piece.transform.localScale = scale + new Vector3(incValue, 0, 0);
        Debug.Log(piece.transform.localScale);
      }
    }
    if (Input.GetKeyDown(KeyCode.LeftArrow))
    {
      if (piece != null)
      {
        var scale = piece.transform.localScale;
        piece.transform.localScale = scale + new Vector3(-incValue, 0, 0);
        Debug.Log(piece.transform.localScale);
      }
    }
    if (Input.GetKeyDown(KeyCode.UpArrow))
    {
      if (piece != null)
      {
        var scale = piece.transform.localScale;
        piece.transform.localScale = scale + new Vector3(0, incValue, 0);
        Debug.Log(piece.transform.localScale);
      }
    }
    if (Input.GetKeyDown(KeyCode.DownArrow))
    {
      if (piece != null)
      {
        var scale = piece.transform.localScale;
        piece.transform.localScale = scale + new Vector3(0, -incValue, 0);
        Debug.Log(piece.transform.localScale);
      }
    }
  }

  private void MirrorControl()
  {
    if (Input.GetKeyDown(KeyCode.M))
    {
      if (piece != null)
      {
        var v = piece.transform.localScale;
        piece.transform.localScale = new Vector3(v.x, -v.y, v.z);
      }
    }
  }

  private void RotateControl()
  {
    if (Input.GetKeyDown(KeyCode.R))
    {
      if (piece != null)
      {
        piece.transform.localEulerAngles += new Vector3(0, 0, 90);
      }
    }
  }

  private void DeleteControl()
  {
    if (Input.GetKeyDown(KeyCode.D))
    {
      if (piece != null)
      {
        // Removing the piece from the list keeps it out of saves, and clearing piece stops Drag
        // from using the destroyed object.
        pieces.Remove(piece);
        Destroy(piece.gameObject);
        piece = null;

        printPositions();
      }
    }
  }

  private void printPositions()
  {
    for (int i = 0; i < pieces.Count; i++)
    {
      Debug.Log(pieces[i].transform.position);
    }
  }

  public string SaveLevelData()
  {
    LevelData data = new LevelData();
    data.pieces = new List<PieceData>();
    for (int i = 0; i < pieces.Count; i++)
    {
      PieceData pieceData = new PieceData();
      pieceData.pieceID = pieces[i].PieceId;
      pieceData.pieceType = pieces[i].PieceType;
      // Position is stored in world space, scale and rotation as local values; OpenLevel restores
      // each the same way.
      pieceData.position = new CustomVector3(pieces[i].transform.position);
      pieceData.scale = new CustomVector3(pieces[i].transform.localScale);
      pieceData.eulerAngles = new CustomVector3(pieces[i].transform.localEulerAngles);
      data.pieces.Add(pieceData);
    }
    string jsonStr = JsonConvert.SerializeObject(data);
    Debug.Log(jsonStr);
    return jsonStr;
  }

  public void LoadLevel(string str)
  {
    // Deserialization runs first, so malformed JSON throws before any current piece is destroyed.
    LevelData data = JsonConvert.DeserializeObject<LevelData>(str);

    for (int i = 0; i < pieces.Count; i++)
    {
      // Destroy takes effect at the end of the frame, but the list is emptied at once so OpenLevel
      // starts from empty.
      Destroy(pieces[i].gameObject);
    }
    pieces.Clear();

    OpenLevel(data);
  }



  public void OpenLevel(LevelData data)
  {
    for (int i = 0; i < data.pieces.Count; i++)
    {
      GameObject go;
      // pieceID must be a valid index into piecePrefabs for PIECE entries and into
      // objectivePrefabs for every other type.
      if (data.pieces[i].pieceType.Equals(PieceType.PIECE))
      {
        go = (GameObject)Instantiate(piecePrefabs[data.pieces[i].pieceID], Vector3.zero, Quaternion.identity);
      }
      else
      {
        go = (GameObject)Instantiate(objectivePrefabs[data.pieces[i].pieceID], Vector3.zero, Quaternion.identity);
      }
      go.transform.SetParent(this.transform);
      Piece piece = go.GetComponent<Piece>();
      piece.transform.position = data.pieces[i].position.ToVector3();
      piece.transform.localScale = data.pieces[i].scale.ToVector3();
      piece.transform.localEulerAngles = data.pieces[i].eulerAngles.ToVector3();
      float fillColor = Random.Range(0.2f, 1.0f);
      piece.GetComponentInChildren<SpriteRenderer>().color = new Color(fillColor, fillColor, fillColor);

      pieces.Add(piece);
    }
  }


  void OnDrawGizmos()
  {
    float h = GameConfig.LEVEL_HEIGHT;
  }
}
