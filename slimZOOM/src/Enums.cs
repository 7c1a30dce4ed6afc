namespace AlneNex.SlimKeys.SlimZoom
{
    enum MouseMoveMode
    {
        DragAndMove,
        Track,
        Draw
    }

    enum GridMode
    {
        /// <summary>
        /// ForceGrid is the grid switched off by the user; only Grid draws it.
        /// </summary>
        None, ForceGrid = 1, Grid = 2
    }

    enum DrawingAction
    {        
        None,FreeHand,Line,Arrow,Rectangle,Ovale,SpotLight,FilledRectangle
    }

}
