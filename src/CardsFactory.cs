using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes reel cards from one prefab per symbol key and keeps freed cards to hand out again.
/// </summary>
public class CardsFactory : MonoBehaviour
{
    /// <summary>
    /// The card of each symbol key; the one at Constants.SCATTER_VALUE is a Scatter.
    /// </summary>
    [SerializeField] protected Card[] cards;

    private readonly List<Card> freeCards = new List<Card>();

    public Card CopyCard(Card card)
    {
        return GetCardByKey(card.Key);
    }

    public Card GetCardByKey(int key)
    {
        var card = freeCards.Find(item => item.Key == key);
        if (card != null)
        {
            freeCards.Remove(card);
        }
        else
        {
            card = (Card)Instantiate(cards[key]);
            card.Key = key;
            card.Factory = this;
        }

        card.gameObject.SetActive(true);
        return card;
    }

    public Card GetRandomCard()
    {
        return GetCardByKey(Random.Range(0, cards.Length));
    }

    /// <summary>
    /// Hides the card under the factory until it is handed out again.
    /// </summary>
    public void Free(Card card)
    {
        card.gameObject.SetActive(false);
        card.CachedTransform.parent = transform;
        freeCards.Add(card);
    }
}
