// Stand-in for the game's Duckov.Modding.ModBehaviour, the base class of a mod's entry component.
using UnityEngine;

namespace Duckov.Modding
{
    public class ModBehaviour : MonoBehaviour
    {
    }
}
