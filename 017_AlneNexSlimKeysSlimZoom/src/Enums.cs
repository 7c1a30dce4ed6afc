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
        /// Grid is explicitly 2, so the values run 0 and 2 and a cast from 1 is undefined.
        /// </summary>
        None, Grid = 2
    }

    enum DrawingAction
    {        
        None,FreeHand,Line,Arrow,Rectangle,Ovale,SpotLight,FilledRectangle
    }

}
