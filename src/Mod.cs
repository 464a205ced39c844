/*
 * Empty class; its enable and disable behaviour is inherited from ModBehaviour.
 */
namespace StackableItems;

public class Mod : ModBehaviour
{
}
