/*
 * Declares a settable drag flag and spin angle, each paired with a matching Changed event.
 */
namespace BeltaRo.Core.InputControl
{
    using System;

    public interface IDragControl
    {
        event EventHandler SpinAngleChanged;

        event EventHandler DraggingChanged;

        Boolean Dragging { get; set; }

        Double SpinAngle { get; set; }
    }
}
