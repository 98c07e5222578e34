/*
 * One cell of the grid or queue. Its Index selects a colour and sprite from the controller's
 * views, and DEFAULT_INDEX means empty. Grid tiles watch for a pointer press inside their own
 * collider and report it to the controller. Queued tiles ignore input. Init must run after Awake,
 * because SetIndex uses the cached renderer and the controller.
 */
using ColorCrunch.Audio;
using System;
using System.Linq;
using UnityEngine;

namespace ColorCrunch.Game
{
    [RequireComponent(typeof(SpriteRenderer), typeof(BoxCollider2D))]
    public class Tile : MonoBehaviour
    {
        public enum TileType { NORMAL, QUEUED }

        /// <summary>
        /// Index value for an empty tile.
        /// </summary>
        public const int DEFAULT_INDEX = -1;

        [HideInInspector]
        public GameController Controller;
        /// <summary>
        /// Root of the instantiated prefab. GameController moves and scales it, and its Animator
        /// drives the press and queue animations.
        /// </summary>
        [HideInInspector]
        public GameObject TileParent;
        [HideInInspector]
        public TileType Type;
        [HideInInspector]
        public int Row;
        [HideInInspector]
        public int Column;
        [HideInInspector]
        public int Index;

        SpriteRenderer spriteRenderer;
        BoxCollider2D boxCollider;
        Camera cam;
        Animator animator;

        [HideInInspector]
        public bool IsEmpty => Index == DEFAULT_INDEX;

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            boxCollider = GetComponent<BoxCollider2D>();
            cam = Camera.main;
        }

        void Update()
        {
            if (Type == TileType.QUEUED)
            {
                return;
            }

            // Each grid tile checks the pointer every frame. A zero-direction ray hits whatever
            // collider lies at that point.
            var pointerPosition = (Vector2)cam.ScreenToWorldPoint(Input.mousePosition);
            var hit = Physics2D.Raycast(pointerPosition, Vector2.zero);

            if (hit && hit.collider != null && Input.GetMouseButtonDown(0))
            {
                // Only the tile whose own bounds contain the pointer reports the press.
                if (boxCollider.bounds.Contains(pointerPosition))
                {
                    Controller.TilePressed(this, pointerPosition);
                }
            }
        }

        public void Init(GameController controller, GameObject tileParent, TileType type, int row, int column, int index)
        {
            Controller = controller;
            Type = type;
            Row = row;
            Column = column;
            TileParent = tileParent;
            animator = tileParent.GetComponent<Animator>();

            // Applies the starting look.
            SetIndex(index);
        }

        public void AnimatePressed()
        {
            if (animator != null)
            {
                animator.SetTrigger("tile_pressed");
            }
        }

        public void AnimateQueuedIn()
        {
            if (animator != null)
            {
                animator.SetTrigger("queued_tile_in");
            }
        }

        public void SetIndex(int index)
        {
            Index = index;
            // Any index other than DEFAULT_INDEX must be valid in TileViewsInUse.
            spriteRenderer.color = Index == DEFAULT_INDEX ? Controller.DefaultTile.Colour : Controller.TileViewsInUse[Index].Colour;
            spriteRenderer.sprite = Index == DEFAULT_INDEX ? Controller.DefaultTile.Sprite : Controller.TileViewsInUse[Index].Sprite;
        }
    }
}
