/*
 * Creates a hidden bootstrap object carrying StackableItemsBoot while the mod is enabled, and
 * destroys it again on disable.
 */
using UnityEngine;

namespace StackableItems;

public class ModBehaviour : Duckov.Modding.ModBehaviour
{
    private GameObject boot;

    void OnEnable()
    {
        Debug.Log("[Stackable Items] ModBehaviour enabled");
        boot = new GameObject("StackableItems_Bootstrap");
        // Keeps the bootstrap alive across scene loads until OnDisable destroys it.
        DontDestroyOnLoad(boot);
        boot.hideFlags = HideFlags.HideAndDontSave;
        boot.AddComponent<StackableItemsBoot>();
    }

    void OnDisable()
    {
        Debug.Log("[Stackable Items] ModBehaviour disabled");
        if (boot != null) Destroy(boot);
        boot = null;
    }
}
