/*
 * On a left click while time is not paused, raycasts at the pointer's world point and flags the
 * hit entity to explode if it is clickable.
 */
using UnityEngine;

public class InputController : MonoBehaviour {
    void Update () {
        if (Input.GetMouseButtonDown(0) && Time.timeScale != 0) {
            RaycastHit2D rayHit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            // A click on empty space hits nothing and is ignored.
            if (rayHit.transform == null) {
                return;
            }

            GameObject rayGameObject = rayHit.transform.gameObject;
            if (rayGameObject != null) {
                Entitas.Entity entity = rayGameObject.GetEntityLink().entity;
                if (entity.isClickable) {
                    entity.IsExplosion(true);
                }
            }
        }
    }
}
