/*
 * Draws one floating nameplate: a CanvasGroup alpha fades the whole plate, SetPosition moves it to
 * a screen point, and two texts show the name and placement. Awake checks the serialized
 * references and caches the transforms that the setters use. A new name triggers a fixed-width
 * layout in which the arrow wings share whatever width the arrow body leaves.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrackerOHD : MonoBehaviour {
   private const int MIN_CHARS_IN_NAME = 5;
   private const int MAX_CHARS_IN_NAME = 27;
   private const float MIN_NAMEPLATE_LENGTH = 70f;
   private const float POSITION_TEXT_SIZE = 15f;

   public Text PlayerNameText;
   public Text PlacementText;
   public RectTransform ArrowBodyRectTransforms;
   public RectTransform[] ArrowWingsRectTransforms;

   private RectTransform _containerTransform;
   private CanvasGroup _containerCanvasGroup;
   private RectTransform _playerNameTransform;

   private string _currentPlayerName = string.Empty;

   private void Awake() {
      FSG.Util.Helpers.MonobehaviourHelpers.CheckReferenceSet(this, PlacementText);
      FSG.Util.Helpers.MonobehaviourHelpers.CheckReferenceSet(this, PlayerNameText);
      FSG.Util.Helpers.MonobehaviourHelpers.CheckComponentExists(this, ref _containerCanvasGroup);

      _containerTransform = _containerCanvasGroup.GetComponent<RectTransform>();
      _playerNameTransform = PlayerNameText.GetComponent<RectTransform>();
   }

   public void SetPlayerName(string playerName) {
      // Because UpdateData calls this every frame, the text and layout are rebuilt only when the
      // name actually changes.
      if (string.Compare(_currentPlayerName, playerName) != 0) {
         _currentPlayerName = playerName;
         PlayerNameText.text = playerName;

         UpdatePlayerNameSize(playerName);
      }
   }

   public void SetAlpha(float alpha) {
      _containerCanvasGroup.alpha = alpha;
   }

   public void SetPosition(Vector3 position) {
      _containerTransform.position = position;
   }

   public void SetPlacementText(int placement) {
      PlacementText.text = placement.ToString();
   }

   private void UpdatePlayerNameSize(string playerName) {
      // update the size of the container and arrow
      _containerTransform.sizeDelta = new Vector2(85, _containerTransform.sizeDelta.y);
      _playerNameTransform.sizeDelta = new Vector2(MIN_NAMEPLATE_LENGTH, _playerNameTransform.sizeDelta.y);

      // Each wing gets half of the container width that the arrow body does not use. If the arrow
      // body were 25 wide, each wing would be (85 - 25) * 0.5 = 30.
      float wingWidth = (_containerTransform.sizeDelta.x - ArrowBodyRectTransforms.sizeDelta.x) * 0.5f;
      foreach (RectTransform arrowWingTransform in ArrowWingsRectTransforms) {
         arrowWingTransform.sizeDelta = new Vector2(wingWidth, arrowWingTransform.sizeDelta.y);
      }
   }
}
