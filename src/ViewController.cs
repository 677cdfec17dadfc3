/*
 * Keeps each entity's GameObject in step with its Entitas components through core-pool groups. An
 * entity with a Prefab but no View gets a pooled object, which is linked, parented and activated
 * and then becomes its View. When the View is removed, the object is unlinked and goes back to the
 * pool. Components added later copy transform, colour, stroke, star and skin data onto that object
 * or its children, and Explosion adds score, plays effects and destroys the entity.
 */
using UnityEngine;
using Entitas;
using DarkTonic.MasterAudio;

public class ViewController : MonoBehaviour
{



  void Awake() { 
    // The NoneOf(View) filter makes this fire once per entity, because AddView in the handler
    // takes the entity out of the group.
    Pools.core.GetGroup(Matcher.AllOf(CoreMatcher.Prefab).NoneOf(CoreMatcher.View)).OnEntityAdded += OnEntityWithPrefabAdded;
    // Fires whenever View is removed, including when the entity is destroyed.
    Pools.core.GetGroup(CoreMatcher.View).OnEntityRemoved += OnEntityWithPrefabRemoved;
    Pools.core.GetGroup(Matcher.AllOf(CoreMatcher.Transform)).OnEntityAdded += OnEntityWithTransformAdded;
    Pools.core.GetGroup(Matcher.AllOf(CoreMatcher.Color, CoreMatcher.Clickable)).OnEntityAdded += OnEntityWithColorAdded;
    Pools.core.GetGroup(Matcher.AllOf(CoreMatcher.StrokeTransform)).OnEntityAdded += OnEntityWithStrokeTransformAdded;
    Pools.core.GetGroup(Matcher.AllOf(CoreMatcher.StrokeColor, CoreMatcher.Clickable)).OnEntityAdded += OnEntityWithStrokeColorAdded;
    Pools.core.GetGroup(CoreMatcher.Explosion).OnEntityAdded += OnPieceExplosion;
    Pools.core.GetGroup(CoreMatcher.StarRuler).OnEntityAdded += OnStarRulerAdded;
    Pools.core.GetGroup(CoreMatcher.ChallengeStarRuler).OnEntityAdded += OnChallengeStarRulerAdded;
    Pools.core.GetGroup(CoreMatcher.CollectStar).OnEntityAdded += OnStarCollect;
    Pools.core.GetGroup(CoreMatcher.Skin).OnEntityAdded += OnSkinAdded;
  }

  private void OnDestroy() {
    // Each handler added in Awake is removed here with the same matcher, so the groups stop
    // calling this destroyed component.
    Pools.core.GetGroup(Matcher.AllOf(CoreMatcher.Prefab).NoneOf(CoreMatcher.View)).OnEntityAdded -= OnEntityWithPrefabAdded;
    Pools.core.GetGroup(CoreMatcher.View).OnEntityRemoved -= OnEntityWithPrefabRemoved;
    Pools.core.GetGroup(Matcher.AllOf(CoreMatcher.Transform)).OnEntityAdded -= OnEntityWithTransformAdded;
    Pools.core.GetGroup(Matcher.AllOf(CoreMatcher.Color, CoreMatcher.Clickable)).OnEntityAdded -= OnEntityWithColorAdded;
    Pools.core.GetGroup(Matcher.AllOf(CoreMatcher.StrokeTransform)).OnEntityAdded -= OnEntityWithStrokeTransformAdded;
    Pools.core.GetGroup(Matcher.AllOf(CoreMatcher.StrokeColor,CoreMatcher.Clickable)).OnEntityAdded -= OnEntityWithStrokeColorAdded;
    Pools.core.GetGroup(CoreMatcher.Explosion).OnEntityAdded -= OnPieceExplosion;
    Pools.core.GetGroup(CoreMatcher.StarRuler).OnEntityAdded -= OnStarRulerAdded;
    Pools.core.GetGroup(CoreMatcher.ChallengeStarRuler).OnEntityAdded -= OnChallengeStarRulerAdded;
    Pools.core.GetGroup(CoreMatcher.CollectStar).OnEntityAdded -= OnStarCollect;
    Pools.core.GetGroup(CoreMatcher.Skin).OnEntityAdded -= OnSkinAdded;
  }

  private void OnEntityWithPrefabRemoved(Group group, Entity entity, int index, IComponent component)
  {

    var view = (ViewComponent)component;
    view.gameObject.Unlink();
    // PooledObject.ReturnObject makes any Rigidbody2D kinematic; the pool then reparents and
    // deactivates the object.
    view.gameObject.GetComponent<PooledObject>().ReturnObject();
  }

  private void OnEntityWithPrefabAdded(Group group, Entity entity, int index, IComponent component)
  {
    // An unregistered name makes the dictionary lookup throw.
    GameObject go = ObjectPool.GetInstance().GetObject(entity.prefab.name);


    go.Link(entity, Pools.core);
    go.transform.SetParent(this.transform);

    go.SetActive(true);


    // AddView comes last, so View listeners find the object already linked, parented and active.
    entity.AddView(go);
  }
  private void OnStarCollect(Group group, Entity entity, int index, IComponent component)
  {
    var go = entity.view.gameObject;


    go.transform.GetChild(1).gameObject.SetActive(false);
  }

  /// <summary>
  /// Reads entity.view, so Transform must be added after the View exists; the same holds for the
  /// handlers below.
  /// </summary>
  private void OnEntityWithTransformAdded(Group group, Entity entity, int index, IComponent component)
  {
    var go = entity.view.gameObject;

    go.transform.localPosition = entity.transform.position.ToVector3();
    go.transform.localScale = entity.transform.scale.ToVector3();
    go.transform.localEulerAngles = entity.transform.eulerAngles.ToVector3();
  }

  private void OnEntityWithColorAdded(Group group, Entity entity, int index, IComponent component)
  {
    var go = entity.view.gameObject;

    go.GetComponent<SpriteRenderer>().color = entity.color.color.ToColor();
  }

  private void OnEntityWithStrokeTransformAdded(Group group, Entity entity, int index, IComponent component)
  {
    // Child 0 holds the stroke sprite, so its transform is local to the piece.
    GameObject go = entity.view.gameObject.transform.GetChild(0).gameObject;

    go.transform.localPosition = entity.strokeTransform.position.ToVector3();
    go.transform.localScale = entity.strokeTransform.scale.ToVector3();
    go.transform.localEulerAngles = entity.strokeTransform.eulerAngles.ToVector3();
  }

  private void OnEntityWithStrokeColorAdded(Group group, Entity entity, int index, IComponent component)
  {
    GameObject go = entity.view.gameObject.transform.GetChild(0).gameObject;
    go.GetComponent<SpriteRenderer>().color = entity.strokeColor.color.ToColor();
  }

  private void OnStarRulerAdded(Group group, Entity entity, int index, IComponent component)
  {
    GameObject go = entity.view.gameObject;

    // Shows the depth divided by ten and reveals the star marker in child 1, which OnStarCollect
    // hides.
    go.transform.GetChild(0).GetComponent<TextMesh>().text = (entity.starRuler.depth / 10).ToString();
    go.transform.GetChild(1).gameObject.SetActive(true);
  }

  private void OnChallengeStarRulerAdded(Group group, Entity entity, int index, IComponent component)
  {
    GameObject go = entity.view.gameObject;

    go.transform.GetChild(0).GetComponent<TextMesh>().text = entity.challengeStarRuler.count.ToString();
    go.transform.GetChild(1).gameObject.SetActive(entity.challengeStarRuler.isEnabled);
  }

  private void OnSkinAdded(Group group, Entity entity, int index, IComponent component)
  {
    GameObject go = entity.view.gameObject;
    go.GetComponentInChildren<SpriteRenderer>().sprite = GameServices.GetSkinManager().GetSkin();
  }

  private void OnPieceExplosion(Group group, Entity entity, int index, IComponent component)
  {
    var scoreEntity = Pools.ui.scoreEntity;

    if (!Pools.core.hasChallenge)
    {
      // Challenge mode gives no score or floating text; the sound plays either way.
      scoreEntity.ReplaceScore(scoreEntity.score.value + 5);  //UI update happens automatically here

      FloatingTextManager.CreateFloatingText(5.ToString(), entity.view.transform.position);
    }
    GameServices.GetAudio().PlayTEffectType(Effect.REMOVE_BLOCK);

    // Explosion

    GameObject go = entity.view.gameObject;
    int pieceId = go.GetComponent<Piece>().PieceId;

    // The pool key includes the id, so id 2 uses "piece2Explosion"; one must be registered for
    // each id.
    GameObject particleGo = ObjectPool.GetInstance().GetObject("piece" + pieceId + "Explosion");
    particleGo.SetActive(true);
    particleGo.transform.position = go.transform.position;

    ParticleSystem[] ps = particleGo.GetComponentsInChildren<ParticleSystem>();

    var color = go.GetComponent<SpriteRenderer>().color;

    // The callback captures only particleGo and pieceId, not the piece, which goes back to the
    // pool when the entity is destroyed below.
    LeanTween.delayedCall(0.5f, () =>
    {
      particleGo.SetActive(false);
      ObjectPool.GetInstance().ReturnObject(particleGo, "piece" + pieceId + "Explosion");
    });

    for (int i = 0; i < ps.Length; i++)
    {
      ps[i].transform.parent.localEulerAngles = go.transform.localEulerAngles;
      ps[i].startColor = color;
      if (pieceId.Equals(0))
      {
        // Piece 0 sizes the emitter box to its absolute scale and scales the burst with area:
        // scale 2 by 0.5 gives a 2×0.5 box and 2*0.5*20 = 20 particles.
        float height = Mathf.Abs(go.transform.localScale.x);
        float length = Mathf.Abs(go.transform.localScale.y);
        ParticleSystem.ShapeModule shape = ps[i].shape;
        shape.box = new Vector3(height, length, 1);
        ParticleSystem.EmissionModule em = ps[i].emission;
        em.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0.0f, (short)(height * length * 20f)) });
      }
      else
      {
        // Other pieces scale the emitter's parent, so a negative mirror scale carries over.
        ps[i].transform.parent.localScale = go.transform.localScale;
      }
    }
    // Destroying removes the View, which triggers OnEntityWithPrefabRemoved and returns the piece
    // to the pool.
    Pools.core.DestroyEntity(entity);
  }
}
