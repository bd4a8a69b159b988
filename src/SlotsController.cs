/*
 * Coordinates the SlotColumnView reels: it starts each column with its result, counts their
 * AnimationFinish events and raises its own AnimationFinish once all are done. In a dramatic spin,
 * columns up to the one with the second scatter run normally. When that column stops, a drum roll
 * plays and every still-spinning column switches to dramatic scrolling. It also maps win cells to
 * visible cards and flips alternate columns' direction in free-spin mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameLogic;

using UnityEngine;

public class SlotsController : MonoBehaviour
{
	public event Action AnimationFinish;

	public SlotColumnView[] columns;

	[SerializeField]
	protected Background background;
	[SerializeField]
	protected ParticleSystem freeSpinParticles;

	private int columnsFinished;
	private int freeSpinModeEntering;

	protected void Start()
	{
		// Subscribed once here; the finish count in both animate methods depends on these
		// handlers.
		foreach (var item in columns)
		{
			item.AnimationFinish += SlotColumn_AnimationFinish;
		}
	}

	/// <summary>
	/// slotColumns is indexed against columns, so it must not be longer than columns; the columns
	/// past it do not spin and count as finished.
	/// </summary>
	public void Animate(SlotColumn[] slotColumns)
	{
		columnsFinished = columns.Length - slotColumns.Length;
		for (var i = 0; i < slotColumns.Length; i++)
		{
			var column = columns[i];
			var slotColumn = slotColumns[i];

			column.Animate(slotColumn);
		}
	}

	/// <summary>
	/// Columns up to and including columnNumberWithSecondScatter spin normally, and later ones
	/// scroll the dramatic card count.
	/// </summary>
	public void AnimateDramatically(SlotColumn[] slotColumns, int columnNumberWithSecondScatter)
	{
		columnsFinished = columns.Length - slotColumns.Length;
		for (var i = 0; i <= columnNumberWithSecondScatter; i++)
		{
			var column = columns[i];
			var slotColumn = slotColumns[i];

			column.Animate(slotColumn);
		}

		// The handler unsubscribes itself on its first call, so the drum roll starts once per
		// dramatic spin.
		columns[columnNumberWithSecondScatter].AnimationFinish += ColumnNumberWithSecondScatter_AnimationFinish;

		for (var i = columnNumberWithSecondScatter + 1; i < slotColumns.Length; i++)
		{
			var column = columns[i];
			var slotColumn = slotColumns[i];

			column.AnimateDramatically(slotColumn);
		}
	}

	public Card GetCard(GameWinCellRecord slotIndex)
	{
		var column = columns[slotIndex.col];
		var card = column.GetVisibleCardByIndex(slotIndex.row);

		return card;
	}

	public IList<Card> GetCards(GameWinCellRecord[] indexes)
	{
		var cards = new List<Card>(indexes.Length);

		foreach (var index in indexes)
		{
			cards.Add(GetCard(index));
		}

		return cards;
	}

	public void Initialize(SlotColumn[] slotColumns)
	{
		for (var i = 0; i < slotColumns.Length; i++)
		{
			var column = columns[i];
			var slotColumn = slotColumns[i];

			column.Initialize(slotColumn);
		}
	}

	/// <summary>
	/// Counts nested enter and leave calls, and visuals switch only when the count goes from 0 to 1
	/// or from 1 to 0. Enter, enter, leave leaves the count at 1 and free-spin visuals on.
	/// </summary>
	public void SetFreeSpinMode(bool isEnteringToFreeSpinMode)
	{
		if (isEnteringToFreeSpinMode)
		{
			freeSpinModeEntering++;

			if (freeSpinModeEntering == 1)
			{
				SwitchToFreeSpinMode(isEnteringToFreeSpinMode);
			}
		}
		else
		{
			freeSpinModeEntering--;

			if (freeSpinModeEntering == 0)
			{
				SwitchToFreeSpinMode(isEnteringToFreeSpinMode);
			}
		}
	}

	public void Stop()
	{
		foreach (var column in columns)
		{
			column.Stop();
		}
	}

	private void ColumnNumberWithSecondScatter_AnimationFinish(object sender, EventArgs eventArgs)
	{
		var column = (SlotColumnView) sender;
		column.AnimationFinish -= ColumnNumberWithSecondScatter_AnimationFinish;

        AudioManager.PlaySound(Constants.Audio.FX_REEL_STOP_DRUM_ROLL);

		foreach (var item in columns)
		{
			item.ActivateDramaticallyAnimation();
		}
	}

	private void SlotColumn_AnimationFinish(object sender, EventArgs eventArgs)
	{
		columnsFinished++;

		if (columnsFinished == columns.Length)
		{
			// Reset and the drum roll stopped before listeners are told the spin ended.
			columnsFinished = 0;

			DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(Constants.Audio.FX_REEL_STOP_DRUM_ROLL);

			OnAnimationFinish();
		}
	}

	private void OnAnimationFinish()
	{
		var handler = AnimationFinish;

		if (handler != null)
		{
			handler();
		}
	}

	private void SwitchToFreeSpinMode(bool freeSpin)
	{
		var direction = freeSpin ? SlotColumnView.Direction.Backward : SlotColumnView.Direction.Forward;

		// Only columns 0, 2 and 4 change direction, so in free spins alternate columns scroll
		// opposite ways. Needs at least five columns.
		columns[0].direction = direction;
		columns[2].direction = direction;
		columns[4].direction = direction;

		background.SetFreeSpinMode(freeSpin);

		if (freeSpin)
		{
			freeSpinParticles.Play();
		}
		else
		{
			freeSpinParticles.Stop();
		}
	}
}
