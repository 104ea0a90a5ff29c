/*
 * Drives one row of a career standings list. SetValues fills in a driver's name, points and
 * background sprite. AnimatePoints counts the points text toward a new total over half a second
 * and plays a sound each time the shown number changes. AnimatePosition slides the row to a new
 * local position. Update advances both animations every frame from separate elapsed-time fields,
 * so they can run at the same time. The rank number comes from the row's sibling index plus one,
 * set in Start and SetValues, or is passed directly through UpdateRankingPosition.
 */
using System;
using FSG.Log;
using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class CareerRankingUIElement : MonoBehaviour {
  public Text           PointDeltaText;
  public Text           DriverNameText;
  public Text           FinishPositionText;
  public Text           RankingPositionText;
  public Animator       AnimatorInstance;
  public Sprite         PlayerPositionElementSprite;
  public Sprite         SecondPositionElementSprite;
  public Color          AINameTextColor     = Color.white;
  public Color          PlayerNameTextColor = Color.black;

  /// <summary>
  /// Fetched in SetValues rather than Awake, so it is only set once SetValues has run.
  /// </summary>
  private Image         _bgImage;
  private Outline       _nameOutline;
  private int           _currentPoint;
  /// <summary>
  /// Holds the last number shown during the count, so the sound plays only when the rounded value
  /// changes, not on every frame.
  /// </summary>
  private int           _previousPoint;
  private int           _targetPoints;
  private int           _startingPoints;
  private bool          _isAnimatingPoints;
  private float         _elapsedTimeAnimatingPoints;
  private const float   TIME_TO_ANIMATE_POINTS              = 0.5f;
  private Vector2       _targetPosition;
  private Vector2       _startingPosition;
  private bool          _isAnimatingPosition;
  private float         _elapsedTimeAnimatingPosition;
  private const float   TIME_TO_ANIMATE_POSITION             = 0.5f;

  void Awake() {
    // Only inspector-assigned references are checked here; the Image and Outline are looked up
    // later in SetValues.
    MonobehaviourHelpers.CheckReferenceSet(this, PointDeltaText);
    MonobehaviourHelpers.CheckReferenceSet(this, DriverNameText);
    MonobehaviourHelpers.CheckReferenceSet(this, AnimatorInstance);
    MonobehaviourHelpers.CheckReferenceSet(this, FinishPositionText);
    MonobehaviourHelpers.CheckReferenceSet(this, RankingPositionText);
    MonobehaviourHelpers.CheckReferenceSet(this, PlayerPositionElementSprite);
    MonobehaviourHelpers.CheckReferenceSet(this, SecondPositionElementSprite);
  }

  void Start() {
    // The first child shows rank 1, the second rank 2, and so on.
    UpdateRankingPosition(transform.GetSiblingIndex() + 1);
  }

  void Update() {
    if (_isAnimatingPoints) {
      _elapsedTimeAnimatingPoints += Time.deltaTime;
      if (_elapsedTimeAnimatingPoints < TIME_TO_ANIMATE_POINTS) {
        // Example: 0.25 s into a count from 10 to 20 gives 0.5, so the label scales to 0.625 and
        // the rounded value shown is 15.
        float normalizedLerpModifier            = Mathf.Clamp01(_elapsedTimeAnimatingPoints / TIME_TO_ANIMATE_POINTS);
        // The delta label grows from zero toward 1.25 while counting and snaps to 1 when the count
        // ends.
        PointDeltaText.transform.localScale     = new Vector2(normalizedLerpModifier * 1.25f, normalizedLerpModifier * 1.25f);
        _currentPoint                           = Mathf.RoundToInt(Mathf.Lerp(_startingPoints, _targetPoints, normalizedLerpModifier));
        if (_previousPoint != _currentPoint) {
          _previousPoint                        = _currentPoint;
          FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.pointsupdate);
        }
        FinishPositionText.text                 = string.Format($"<size=15>{_currentPoint:0}</size>");
      }
      else {
        // The last frame writes _targetPoints directly, so rounding cannot leave the display
        // short, and it uses a smaller size tag than during the count.
        _isAnimatingPoints                      = false;
        PointDeltaText.transform.localScale     = Vector2.one;
        FinishPositionText.text                 = string.Format($"<size=12>{_targetPoints:0}</size>");
      }
    }
    if (_isAnimatingPosition) {
      _elapsedTimeAnimatingPosition += Time.deltaTime;
      // No clamp is needed here because this branch only runs while the elapsed time is below the
      // duration.
      if (_elapsedTimeAnimatingPosition < TIME_TO_ANIMATE_POSITION)
        transform.localPosition = Vector2.Lerp(_startingPosition, _targetPosition, _elapsedTimeAnimatingPosition / TIME_TO_ANIMATE_POSITION);
      else {
        _isAnimatingPosition                    = false;
        // The Animator is switched off for the whole slide and switched back on only here, and the
        // 1.15 scale set when the slide started is undone.
        AnimatorInstance.enabled                = true;
        transform.localScale                    = Vector3.one;
        transform.localPosition                 = _targetPosition;
      }
    }   
  }

  public void SetValues(string driverName, int totalPoints) {
    ResetPointsDeltaText();
    _bgImage                    = GetComponent<Image>();
    _nameOutline                = DriverNameText.GetComponent<Outline>();
    // The literal key "(Player)" marks the player's row and matches the key
    // CareerStageData.InitSeries adds; that row shows the name from player preferences instead.
    bool isPlayer               = string.Equals(driverName, "(Player)");
    _nameOutline.enabled        = !isPlayer;
    DriverNameText.text         = isPlayer ? FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName : driverName;
    FinishPositionText.text     = totalPoints.ToString();
    DriverNameText.color        = isPlayer ? PlayerNameTextColor : AINameTextColor;
    _bgImage.sprite             = isPlayer ? PlayerPositionElementSprite : SecondPositionElementSprite;
    // Recomputed from the row's current sibling index each time values are set.
    UpdateRankingPosition(transform.GetSiblingIndex() + 1);
    gameObject.SetActive(true);
  }

  public void AnimatePoints(int newPointsValue) {
    _startingPoints             = 0;
    _isAnimatingPoints          = true;
    _targetPoints               = newPointsValue;
    _elapsedTimeAnimatingPoints = 0;
    // The starting count is read back from the displayed text; if that text is not a plain
    // integer, TryParse sets _startingPoints to 0.
    int.TryParse(FinishPositionText.text, out _startingPoints);
    int pointsDelta             = newPointsValue - _startingPoints;
    // Example: shown 12 and new value 20 gives "+8"; a zero or negative change leaves the delta
    // label empty.
    if (pointsDelta > 0) {
      PointDeltaText.text       = string.Format($"<size=11>+</size>{pointsDelta}");
    }
    else {
      PointDeltaText.text       = string.Empty;
    }
  }

  public void AnimatePosition(Vector2 targetPosition) {
    ResetPointsDeltaText();
    _isAnimatingPosition        = true;
    AnimatorInstance.enabled    = false;
    _targetPosition             = targetPosition;
    _elapsedTimeAnimatingPosition = 0;
    _startingPosition           = transform.localPosition;
    // The row is enlarged to 1.15 while it moves; Update restores scale 1 when the slide ends.
    transform.localScale        = new Vector3(1.15f, 1.15f, 1f);
  }

  public void ResetPointsDeltaText() {
    PointDeltaText.text         = string.Empty;
  }

  public void UpdateRankingPosition(int targetPosition) {
    RankingPositionText.text    = string.Format($"{targetPosition}");
  }  
}
