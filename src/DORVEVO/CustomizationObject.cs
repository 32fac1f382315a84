/*
 * Spawns a placeable copy of this object at a world position for a customization minigame. It uses
 * the MinigameCustomizationController found in Start for pools, the sprite pooler, a shared
 * sorting counter and the drag-release callback, so Start must run before InstantiateObject. With
 * a prefab set, the copy comes from a matching pool, or is instantiated, and grows in from zero
 * scale. Otherwise a pooled sprite object takes this object's sprite, hue settings and collider
 * size, gets a frozen rigidbody, and grows to 1.25 times the starting scale.
 */
using DORVEVO.Manager;
using ELLEDEX;
using MM.Constants;
using UnityEngine;
using UnityEngine.Events;

namespace DORVEVO
{
    public class CustomizationObject : MonoBehaviour
    {
        public GameObject objectToSpawn; //For objects with multiple sprites like castle (prefebabs)
        public Sprite spriteToSpawn; //For single sprites
        public Vector3 startingScale;

        [HideInInspector]
        public Vector3 customizableScale;
        MinigameCustomizationController controller;

       
        HueSpriteController hueShaderController;

        void Start()
        {
            startingScale = transform.localScale;
            // The controller is looked up on the hierarchy root first and only then anywhere in
            // the scene, so a controller above this object wins over one elsewhere.
            controller = transform.root.GetComponent<MinigameCustomizationController>();

            if (controller == null)
            {
                controller = FindObjectOfType<MinigameCustomizationController>();
            }

            customizableScale = transform.localScale;
            hueShaderController = GetComponent<HueSpriteController>();
        }

        public GameObject InstantiateObject(Vector3 worldPos)
        {
            GameObject go = null;
            if (objectToSpawn != null)
            {
                // Pools are matched by comparing the prefab with each pool's gameObject; the first
                // match supplies the object and the break ends the search.
                for (int i = 0, len = controller.objectsToMakePools.Length; i < len; i++)
                {
                    if (objectToSpawn.Equals(controller.objectsToMakePools[i].gameObject))
                    {
                        go = controller.objectsToMakePools[i].Get().gameObject;
                        SpriteRenderer ren = go.GetComponentInChildren<SpriteRenderer>();
                      
                        // Each renderer kind found takes the shared counter value and advances it.
                        // An object with both a SpriteRenderer and an SVGRenderer therefore draws
                        // its SVG part one order higher and uses up two indices, and later spawns
                        // draw on top.
                        if (ren)
                        {
                            ren.sortingOrder = controller.currentSpawnedIndex;
                            controller.currentSpawnedIndex += 1;
                        }
                        
                        SVGImporter.SVGRenderer ren2 = go.GetComponentInChildren<SVGImporter.SVGRenderer>();
                     
                        if (ren2)
                        {
                            ren2.sortingOrder = controller.currentSpawnedIndex;
                            controller.currentSpawnedIndex += 1;
                        }

                        break;
                    }
                }

                if (go == null)
                {
                    go = Instantiate(objectToSpawn);
                }

                // The object's own scale is kept as the tween target before it is zeroed, which
                // gives a 0.25 second grow-in from nothing.
                Vector3 origScale = go.transform.localScale;
                go.transform.localScale = Vectors.Zero;

                LeanTween.scale(go, origScale, 0.25f).setEaseInSine();
                controller.selectedObjectIsCastle = true;
            }
            else
            {
                go = UnityPooler.GameObjectPool.Get(controller.spritePooler);
                go.transform.localScale = startingScale;
                SpriteRenderer s = go.GetComponent<SpriteRenderer>();

                if (s == null)
                {
                    Debug.LogError("spawned sprite should always have a sprite renderer!");
                }

                go.name = "customization_sprite_" + gameObject.name;
                s.sortingLayerID = -31481815;
                // The sprite is drawn ten orders above the counter: a counter of 3 gives order 13,
                // and the increment further down then moves the counter to 4.
                s.sortingOrder = controller.currentSpawnedIndex + 10;

                // Without an explicit sprite, the spawn copies whatever this object's own
                // SpriteRenderer shows.
                s.sprite = spriteToSpawn != null ? spriteToSpawn : GetComponent<SpriteRenderer>().sprite;

                if (hueShaderController != null)
                {
                    go.GetComponent<HueSpriteController>().CopyFrom(hueShaderController, true);
                }

                // setup colliders and rigidbodies
                BoxCollider2D b = go.GetComponent<BoxCollider2D>();

                if (b)
                {
                    // The collider takes the sprite's size, and its offset is the sprite bounds
                    // centre relative to the transform, so the hitbox fits the newly assigned
                    // sprite.
                    b.size = s.size;
                    b.offset = s.bounds.center - go.transform.position;
                }
                
                Rigidbody2D r = go.GetComponent<Rigidbody2D>();
               
                if (r)
                {
                    // A pooled object can keep motion from earlier use, so the body is made
                    // kinematic and its gravity, spin, velocity and rotation are cleared.
                    r.isKinematic = true;
                    r.gravityScale = 0;
                    r.angularVelocity = 0;
                    r.velocity = Vectors.Zero;
                    r.rotation = 0;
                }              

                go.transform.localRotation = Quaternions.Identity;

                DraggableObject d = go.GetComponent<DraggableObject>();

                if (d)
                {
                    d.OnDragEndedAction = new UnityAction<GameObject, float, float>(controller.ReleaseDraggableObject);
                }

                controller.currentSpawnedIndex++;

                controller.selectedObjectIsCastle = false;

                ELLEDEX.Tween.Launch(LeanTween.scale(go, startingScale * 1.25f, .5f)).setEaseInOutSine();
            }           
            // Both paths end here, and z is forced to 0 so the spawn sits on the 2D plane whatever
            // depth the caller passed.
            worldPos.z = 0.0f;
            go.transform.position = worldPos;

            return go;
        }

        public void SetColor(Color color)
        {

        }
    }
}
