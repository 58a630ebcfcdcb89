/*
 * Makes a tooltip image trail the mouse and fade in while the pointer is over a hover zone. Each
 * frame Update tests the zone, aims at the mouse plus offset and pulls that point inside the
 * screen using the container's size. It then eases the image's position and CanvasGroup alpha
 * toward their targets. ShowFollower and HideFollower switch the image on or off outright, apart
 * from the fade.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class HoverFollower : MonoBehaviour
{
        [Header("Target UI Image")]
        [SerializeField] private RectTransform followerImage;

        [Header("Tooltip Container")]
        [Tooltip("The RectTransform that should stay within screen bounds (usually the tooltip visual container)")]
        [SerializeField] private RectTransform tooltipContainer;

        [Header("Hover Zone")]
        [Tooltip("The UI element that defines the hover zone")]
        [SerializeField] private RectTransform hoverZone;

        [Header("Settings")]
        [SerializeField] private float moveSmooth = 10f;
        [SerializeField] private float fadeSpeed = 5f;
        [SerializeField] private Vector2 offset = new Vector2(10f, 10f);
        [SerializeField] private float screenPadding = 10f;

        private CanvasGroup canvasGroup;
        private Vector3 targetPosition;
        private bool isHovering;

        void Awake()
        {
            if (followerImage == null)
            {
                Debug.LogError("Follower Image not assigned!");
                enabled = false;
                return;
            }

            if (tooltipContainer == null)
                tooltipContainer = followerImage; // fallback

            canvasGroup = followerImage.GetComponent<CanvasGroup>();

            if (canvasGroup == null)
                canvasGroup = followerImage.gameObject.AddComponent<CanvasGroup>();

            canvasGroup.alpha = 0f;
            // The image is kept active and starts invisible, so from here on its visibility
            // depends on alpha alone.
            followerImage.gameObject.SetActive(true);
        }

        public void HideTooltipImmediate()
        {
            isHovering = false;
            if (canvasGroup != null)
                canvasGroup.alpha = 0f;
        }

        public void ShowFollower()
        {
            if (followerImage != null)
                followerImage.gameObject.SetActive(true);
        }

        public void HideFollower()
        {
            if (followerImage != null)
                followerImage.gameObject.SetActive(false);
        }

        void Update()
        {
            Vector2 mousePos = Input.mousePosition;

            // Check if mouse is over hover zone
            if (hoverZone != null)
                isHovering = RectTransformUtility.RectangleContainsScreenPoint(hoverZone, mousePos, null);

            // Calculate target position
            targetPosition = mousePos + offset;
            targetPosition = ClampToScreen(targetPosition);

            // Smooth movement
            followerImage.position = Vector3.Lerp(
                followerImage.position,
                targetPosition,
                moveSmooth * Time.deltaTime
            );

            // Smooth fade
            float targetAlpha = isHovering ? 1f : 0f;
            canvasGroup.alpha = Mathf.Lerp(
                canvasGroup.alpha,
                targetAlpha,
                fadeSpeed * Time.deltaTime
            );
        }

        private Vector2 ClampToScreen(Vector2 position)
        {
            // Use the tooltip container size for clamping
            Vector3[] corners = new Vector3[4];
            tooltipContainer.GetWorldCorners(corners);

            float width = Mathf.Abs(corners[2].x - corners[0].x);
            float height = Mathf.Abs(corners[2].y - corners[0].y);

            Vector2 pivot = followerImage.pivot;

            // The edges follow the follower's pivot. A 200-pixel-wide box with pivot x 0.5, at x
            // 1900 on a 1920 screen with 10 padding, has a right edge of 2000, so x is pulled back
            // to 1810.
            float leftEdge = position.x - width * pivot.x;
            float rightEdge = position.x + width * (1 - pivot.x);
            float bottomEdge = position.y - height * pivot.y;
            float topEdge = position.y + height * (1 - pivot.y);

            if (rightEdge > Screen.width - screenPadding)
                position.x = Screen.width - screenPadding - width * (1 - pivot.x);

            if (leftEdge < screenPadding)
                position.x = screenPadding + width * pivot.x;

            if (topEdge > Screen.height - screenPadding)
                position.y = Screen.height - screenPadding - height * (1 - pivot.y);

            // The edges are not recomputed after each adjustment, so when the box sticks out at
            // both top and bottom, this check runs last and wins.
            if (bottomEdge < screenPadding)
                position.y = screenPadding + height * pivot.y;

            return position;
        }
}
