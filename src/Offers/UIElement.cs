using UnityEngine;

namespace Offers
{
    /// <summary>
    /// Marks an object inside an offer prefab; actions find it by the id their context names.
    /// </summary>
    public class UIElement : MonoBehaviour
    {
        public string id;
    }
}
