/*
 * Drives one reel column: it keeps a list of cards stacked one cell apart under a grid and scrolls
 * its own transform through them with NGUI position tweens until the result cards are in view.
 * Animate appends random fillers, one card per result row and one more filler. It then runs a
 * delayed state chain, Delay, StartRotation, Rotation, EndRotation, which ends in
 * OnAnimationFinish. Every tween reports to TweenFinish, which calls whatever currentCallback the
 * last state method stored, so Stop and ActivateDramaticallyAnimation redirect the chain by
 * starting a new tween with a new callback. On finish only the last five cards are kept, the
 * column snaps back to zero and AnimationFinish is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SlotColumnView : MonoBehaviour
{
	/// <summary>
	/// Forward scrolls toward negative y and Backward toward positive y; the card layout is
	/// mirrored to match.
	/// </summary>
	public enum Direction
	{
		Forward,
		Backward
	}

	private const int START_POSITION = 0;
	/// <summary>
	/// Used two ways: as a fraction of cellHight for the overshoot at the start and end of a spin,
	/// and directly as the StartRotation tween time in seconds.
	/// </summary>
	private const float UP_OFFSET = 0.3f;
	/// <summary>
	/// Cards kept after a spin. One filler on each side of the result makes this equal to a
	/// three-row result plus two.
	/// </summary>
	private const int VISIBLE_CARDS = 5;

	/// <summary>
	/// Stop and ActivateDramaticallyAnimation only act in Delay, StartRotation or Rotation, and
	/// visible cards can only be read in FixedPosition.
	/// </summary>
	private enum RotationState
	{
		FixedPosition,
		Delay,
		StartRotation,
		Rotation,
		EndRotation,
		QuickRotation,
		DramaticRotation
	}

	public Direction direction;
	
	public event EventHandler AnimationFinish;

	[SerializeField]
	protected CardsFactory cardsFactory;
	[SerializeField]
	protected float cellHight = 144;
	[SerializeField]
	protected Transform columnGrid;
	[SerializeField]
	protected float delay = 0f;
	[SerializeField]
	protected int dramaticRotationCardsAmount = 25;
	[SerializeField]
	protected float dramaticRotationSpeed = 25.6f;
	/// <summary>
	/// Cards scrolled past in a normal spin. With the default 25, the column comes to rest 25 cells
	/// from zero.
	/// </summary>
	[SerializeField]
	protected int rotationCardsAmount = 25;
	[SerializeField]
	protected float rotationSpeed = 25.6f;
	[SerializeField]
	protected bool updatePanel;
	
	private Transform cachedTransform;
	private List<Card> cards;
	/// <summary>
	/// Step to run when the current tween ends. Each state method sets it before tweening.
	/// </summary>
	private EventDelegate.Callback currentCallback;
	private RotationState currentState;
	/// <summary>
	/// Result column laid out last. Its ContainsScatter picks the stop sound and whether scatters
	/// animate, and its row count limits the scatter scan.
	/// </summary>
	private SlotColumn generatedColumn;
	private int rotationCards;

	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}

			return cachedTransform;
		}
	}
	
	public bool IsEnabled { get; set; }

	protected void Awake()
	{
		cards = new List<Card> ();
		IsEnabled = true;
	}

	/// <summary>
	/// Moves a column that has not reached its ending phase onto the linear dramatic scroll.
	/// Columns that are at rest, ending, or already in quick or dramatic mode carry on unchanged.
	/// </summary>
	public void ActivateDramaticallyAnimation()
	{
		switch (currentState)
		{
			case RotationState.StartRotation:
				DramaticRotation();
				break;
			case RotationState.Rotation:
				DramaticRotation();
				break;
			case RotationState.Delay:
				DramaticRotation();
				break;
			case RotationState.FixedPosition:
			case RotationState.EndRotation:
			case RotationState.QuickRotation:
			case RotationState.DramaticRotation:
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public void Animate(SlotColumn slotColumn)
	{
		Animate(slotColumn, false);
	}

	public void AnimateDramatically(SlotColumn slotColumn)
	{
		Animate(slotColumn, true);
	}

	/// <summary>
	/// Copies a visible card and gives the copy the same world position, parent and local scale, so
	/// it lies over the original. Throws, like GetVisibleCardByIndex, while the column is moving.
	/// </summary>
	public Card CopyVisibleCardByIndex(int index)
	{
		var card = GetVisibleCardByIndex(index);
		var copiedCard = cardsFactory.CopyCard(card);

		var copiedTransform = copiedCard.CachedTransform;
		var cardTransform = card.CachedTransform;

		copiedTransform.position = cardTransform.position;
		copiedTransform.parent = cardTransform.parent;
		copiedTransform.localScale = cardTransform.localScale;

		return copiedCard;
	}

	public Card GetVisibleCardByIndex(int index)
	{
		// Index 0 of the kept cards is the filler above the result, so row i is at i + 1. While
		// spinning, the list holds dozens of cards and this mapping does not hold, hence the
		// exception.
		if (currentState == RotationState.FixedPosition)
		{
			return cards[index + 1];
		}

		throw new Exception(string.Format("Couldn't get active card in the {0} state", currentState));
	}

	/// <summary>
	/// Builds the same filler, rows, filler stack that a finished spin leaves, without moving the
	/// column.
	/// </summary>
	public void Initialize(SlotColumn column)
	{
		AddRandomCards(START_POSITION + 1);
		CreateCards(column);
		AddRandomCards(START_POSITION + 1);

		RepositionCards();
	}

	/// <summary>
	/// Hurries a spin: in Delay, StartRotation or Rotation it retargets to the final position at
	/// four times the normal speed. In the other states the column is already ending or at rest, so
	/// nothing changes.
	/// </summary>
	public void Stop()
	{
		switch (currentState)
		{
			case RotationState.FixedPosition:
				break;
			case RotationState.StartRotation:
				QuickRotation();
				break;
			case RotationState.Rotation:
				QuickRotation();
				break;
			case RotationState.EndRotation:
				break;
			case RotationState.QuickRotation:
				break;
			case RotationState.DramaticRotation:
				break;
			case RotationState.Delay:
				// Leaving Delay here also makes the Animation coroutine exit without calling
				// StartRotation.
				QuickRotation();
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Scrolls linearly from the current position to the rotation target at dramaticRotationSpeed
	/// cells per second, then continues to EndRotation like a normal spin.
	/// </summary>
	protected void DramaticRotation()
	{
		currentState = RotationState.DramaticRotation;

		var target = GetRotationTargetPosition();
		var difference = CachedTransform.localPosition.y - target;

		var slotHeigth = Math.Abs(difference) / cellHight;
		var time = slotHeigth / dramaticRotationSpeed;
		var method = UITweener.Method.Linear;

		currentCallback = EndRotation;

		Tween(target, time, method);
	}

	/// <summary>
	/// Settles the overshoot. The rotation target lies 0.3 cell past the resting point, and this
	/// 0.1 s ease-out moves back by that much; forward with 25 cards, that is from -3643.2 to
	/// -3600. Plays the bonus stop sound instead of the plain one when the result contains a
	/// scatter.
	/// </summary>
	protected void EndRotation()
	{
		currentState = RotationState.EndRotation;

		var target = GetEndRotationTargetPosition();
		var time = 0.1f;
		var method = UITweener.Method.EaseOut;

		if (generatedColumn.ContainsScatter)
		{
			AudioManager.PlaySound(Constants.Audio.FX_REEL_STOP_BONUS);
		}
		else
		{
            AudioManager.PlaySound(Constants.Audio.REEL_STOP);
		}

		currentCallback = OnAnimationFinish;
		Tween(target, time, method);
	}

	protected void QuickRotation()
	{
		// The state is set to Rotation rather than QuickRotation, so another Stop during this
		// tween starts a further quick tween from the current position.
		currentState = RotationState.Rotation;

		var target = GetRotationTargetPosition();
		var difference = CachedTransform.localPosition.y - target;

		var slotHeight = Math.Abs(difference) / cellHight;
		var time = slotHeight / rotationSpeed;
		var method = UITweener.Method.EaseInOut;

		currentCallback = EndRotation;

		Tween(target, time / 4, method);
	}

	/// <summary>
	/// Main scroll, eased in and out. Forward with the defaults runs from 43.2 to -3643.2: 3686.4 /
	/// 144 = 25.6 cells, which at 25.6 cells per second takes 1 second.
	/// </summary>
	protected void Rotation()
	{
		currentState = RotationState.Rotation;

		var target = GetRotationTargetPosition();
		var difference = CachedTransform.localPosition.y - target;

		var slotHeigth = Math.Abs(difference) / cellHight;
		var time = slotHeigth / rotationSpeed;
		var method = UITweener.Method.EaseInOut;

		currentCallback = EndRotation;

		Tween(target, time, method);
	}

	/// <summary>
	/// Wind-up that moves the column 0.3 cell against the scroll direction over 0.3 s, then hands
	/// over to Rotation.
	/// </summary>
	protected void StartRotation()
	{
		currentState = RotationState.StartRotation;

		var target = GetStartRotationTargetPosition();

		currentCallback = Rotation;

		Tween(target, UP_OFFSET, UITweener.Method.EaseOut);
	}

	private void AddCardToGrid(Card card)
	{
		card.CachedTransform.parent = columnGrid;
		// Resetting the scale after reparenting gives every card the grid's scale, whatever scale
		// it had before.
		card.CachedTransform.localScale = Vector3.one;
		cards.Add(card);

		if (updatePanel)
		{
			card.UpdatePanel();
		}
	}

	private void AddRandomCards(int amount)
	{
		for (var i = 0; i < amount; i++)
		{
			var card = cardsFactory.GetRandomCard();

			AddCardToGrid(card);
		}
	}

	/// <summary>
	/// A disabled column goes straight to OnAnimationFinish, so it still raises AnimationFinish and
	/// is counted by its listener. Otherwise the whole strip is built before the column resets and
	/// starts moving.
	/// </summary>
	private void Animate(SlotColumn slotColumn, bool dramatically)
	{
		if (IsEnabled)
		{
			GenerateCards(slotColumn, dramatically);
			ToStartPosition();

			StartCoroutine(Animation());
		}
		else
		{
			OnAnimationFinish();
		}
	}

	private void AnimateScatters()
	{
		// Runs after the state is FixedPosition, which GetVisibleCardByIndex requires.
		for (var i = 0; i < generatedColumn.Rows.Length; i++)
		{
			var card = GetVisibleCardByIndex(i);
			var scatter = card as Scatter;

			if (scatter != null)
			{
				scatter.ShowSpecialAnimation();
			}
		}
	}

	/// <summary>
	/// Counts the delay down by frame time and stops waiting early if another call changes the
	/// state. The wind-up starts only if the state is still Delay.
	/// </summary>
	private IEnumerator Animation()
	{
		currentState = RotationState.Delay;

		var currentDelay = delay;

		while (currentDelay > 0 && currentState == RotationState.Delay)
		{
			currentDelay -= Time.deltaTime;
			yield return null;
		}

		if (currentState == RotationState.Delay)
		{
			StartRotation();
		}
	}

	private void CreateCards(SlotColumn column)
	{
		foreach (var item in column.Rows)
		{
			var card = cardsFactory.GetCardByKey(item);

			AddCardToGrid(card);
		}

		generatedColumn = column;
	}

	/// <summary>
	/// Appends to the five cards left from the last spin, with enough fillers that the result ends
	/// rotationCards cards later. With 25 and 3 rows: 21 fillers, 3 result cards and 1 filler make
	/// 30 cards, and the column at -25 cells shows cards 25 to 29. A negative count adds no
	/// fillers.
	/// </summary>
	private void GenerateCards(SlotColumn column, bool dramatically)
	{
		rotationCards = dramatically ? dramaticRotationCardsAmount : rotationCardsAmount;
		var minRandomCards = rotationCards - column.Rows.Length - (START_POSITION + 1);

		AddRandomCards(minRandomCards);
		CreateCards(column);
		AddRandomCards(START_POSITION + 1);

		RepositionCards();
	}

	private string GetCardName(int number)
	{
		// Three-digit zero-padded name; 7 becomes "007".
		return number.ToString("D3");
	}

	private float GetEndRotationTargetPosition()
	{
		switch (direction)
		{
			case Direction.Forward:
				return GetRotationTargetPosition() + cellHight * UP_OFFSET;
			case Direction.Backward:
				return GetRotationTargetPosition() - cellHight * UP_OFFSET;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Forward with the defaults gives 43.2 + (-144 * 25 - 2 * 43.2) = -3643.2, and Backward
	/// mirrors it to 3643.2. The two overshoot terms cover the wind-up and the final bounce.
	/// </summary>
	private float GetRotationTargetPosition()
	{
		switch (direction)
		{
			case Direction.Forward:
				return GetStartRotationTargetPosition() + (-cellHight * rotationCards - 2 * cellHight * UP_OFFSET);
			case Direction.Backward:
				return GetStartRotationTargetPosition() - (-cellHight * rotationCards - 2 * cellHight * UP_OFFSET);
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private float GetStartRotationTargetPosition()
	{
		switch (direction)
		{
			case Direction.Forward:
				return START_POSITION + cellHight * UP_OFFSET;
			case Direction.Backward:
				return START_POSITION - cellHight * UP_OFFSET;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private void OnAnimationFinish()
	{
		// Keeps the last five cards, which hold the result, and snaps the column to zero. Laid out
		// again from zero, these cards appear where the scrolled column showed them.
		StayOnlyVisibleCards(VISIBLE_CARDS);
		ToStartPosition();
		currentState = RotationState.FixedPosition;

		if (generatedColumn.ContainsScatter)
		{
			AnimateScatters();
		}

		// Copying the delegate before the null check means a handler removed after the check
		// cannot cause a call through null.
		var handler = AnimationFinish;

		if (handler != null)
		{
			handler(this, EventArgs.Empty);
		}
	}

	private void RepositionCards()
	{
		switch (direction)
		{
			case Direction.Forward:
				RepositionForForwardDirection();
				break;
			case Direction.Backward:
				RepositionForBackwardDirection();
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// The first five cards sit at 0 to 4 cells, middle cards count down from -1, and the last five
	/// go below them in reverse. With 30 cards, cards 5 to 24 land at -1 to -20 and cards 29 to 25
	/// at -21 to -25, so after a shift of +25 cells cards 25 to 29 read 0 to 4 in order. With fewer
	/// than five cards nothing moves.
	/// </summary>
	private void RepositionForBackwardDirection()
	{
		if (cards.Count >= VISIBLE_CARDS)
		{
			for (var i = 0; i < VISIBLE_CARDS; i++)
			{
				var card = cards[i];

				card.CachedTransform.localPosition = new Vector3(0, i * cellHight, 0);
			}

			if (cards.Count > VISIBLE_CARDS)
			{
				var index = -1;

				for (var i = VISIBLE_CARDS; i < cards.Count - VISIBLE_CARDS; i++)
				{
					var card = cards[i];

					card.CachedTransform.localPosition = new Vector3(0, index * cellHight, 0);
					index--;
				}

				for (var i = cards.Count - 1; i >= cards.Count - VISIBLE_CARDS; i--)
				{
					var card = cards[i];

					card.CachedTransform.localPosition = new Vector3(0, index * cellHight, 0);
					index--;
				}
			}
		}
	}

	/// <summary>
	/// Places card i at i cells and names it after its index, writing the name only when it
	/// differs.
	/// </summary>
	private void RepositionForForwardDirection()
	{
		for (var i = 0; i < cards.Count; i++)
		{
			var card = cards[i];

			card.CachedTransform.localPosition = new Vector3 (0, i * cellHight, 0);

			var cardName = GetCardName(i);
			if (card.gameObject.name != cardName)
			{
				card.gameObject.name = cardName;
			}
		}
	}

	/// <summary>
	/// Keeps the last amount cards in order and calls Free on all others. Needs at least amount
	/// cards in the list.
	/// </summary>
	private void StayOnlyVisibleCards(int amount)
	{
		var visibleCards = new List<Card>();

		for (var i = amount; i > 0; i--)
		{
			var card = cards[cards.Count - i];
			visibleCards.Add(card);
		}

		foreach (var card in cards)
		{
			if (!visibleCards.Contains(card))
			{
				card.Free();
			}
		}

		cards = visibleCards;

		RepositionCards ();
	}

	private void ToStartPosition()
	{
		var position = CachedTransform.localPosition;
		position.y = START_POSITION;
		// Writes through the field, which the property read above has filled.
		cachedTransform.localPosition = position;
	}

	/// <summary>
	/// Tweens only y. Times under 0.01 s are raised to 0.01, so even a zero distance gets a short,
	/// nonzero tween. TweenFinish is attached only when the finish list is empty, so repeated Begin
	/// calls do not stack it.
	/// </summary>
	private void Tween(float target, float time, UITweener.Method method)
	{
		var endPosition = CachedTransform.localPosition;
		endPosition.y = target;

		if (time < 0.01f)
		{
			time = 0.01f;
		}

		var tween = TweenPosition.Begin(gameObject, time, endPosition);
		tween.method = method;
		tween.ignoreTimeScale = false;

		if (tween.onFinished.Count == 0)
		{
			EventDelegate.Set(tween.onFinished, TweenFinish);
		}
	}

	/// <summary>
	/// currentCallback is read when the tween ends, so a retarget that replaced it sends the chain
	/// to the new step.
	/// </summary>
	private void TweenFinish()
	{
		if (currentCallback != null)
		{
			currentCallback();
		}
	}
}
