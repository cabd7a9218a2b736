namespace TELRELOR
{
    /// <summary>
    /// One row of a tournament's prize list that scrolls (MonoBehaviourDragItems).
    /// </summary>
    public class TournamentPrize : DragItem
    {
    }
}
