// Stand-in for the Unibill billing plug-in, which can't be had here: written from the game's calls.
public class PurchaseEvent
{
}
