/*
 * Level-select tile. It swaps its image between the unlocked and locked sprite of its set, shows a
 * ribbon for a positive rating, and starts its child animation at a random point so tiles do not
 * move in step.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class LevelItem : MonoBehaviour
{
	public const string LabelFormat = "{0}";

	public Text Label;
	public Image LevelImage;
	public Image Ribbon;
	public Image RibbonBackground;
	public Sprite[] Normal;
	public Sprite[] Disabled;
	public Sprite[] Ribbons;

	Animation _anim;
	bool _isUnlocked;

	public bool IsUnlocked
	{
		get { return _isUnlocked; }
		set
		{
			_isUnlocked = value;
			// SetIndex must be assigned before this setter runs, since it picks the sprite from
			// both arrays by that index.
			LevelImage.sprite = value ? Normal[SetIndex] : Disabled[SetIndex];
		}
	}

	public Button ItemButton
	{
		get { return GetComponent<Button>(); }
	}

	public RectTransform RectTrans
	{
		get { return GetComponent<RectTransform>(); }
	}

	public int SetIndex { get; set; }

	public int LevelIndex { get; set; }

	public GameController.Rating ItemRating
	{
		set
		{
			int indexedRating = RatingEntry.RateToInt(value);
			if(indexedRating > 0)
			{
				Ribbon.gameObject.SetActive(true);
				RibbonBackground.gameObject.SetActive(true);
				// A rating of 2 uses Ribbons[1]; zero or less hides both the ribbon and its
				// background.
				Ribbon.sprite = Ribbons[indexedRating - 1];
			}
			else
			{
				Ribbon.gameObject.SetActive(false);
				RibbonBackground.gameObject.SetActive(false);
			}
		}
	}

	protected void Start()
	{
		_anim = GetComponentInChildren<Animation>();

		foreach(AnimationState state in _anim)
		{
			state.time = UnityEngine.Random.Range(0f, _anim.clip.length);
		}

		_anim.Sample();
		_anim.Play();
	}
}
