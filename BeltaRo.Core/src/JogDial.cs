using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BeltaRo.Core.InputControl;

namespace BeltaRo.Core
{
    /// <summary>
    /// Provides a dial that is turned by dragging it with the mouse.
    /// </summary>
    public class JogDial : Control, IDragControl
    {
        /// <summary>
        /// Identifies the <c>SpinAngle</c> CLR dependency property.
        /// </summary>
        public static readonly DependencyProperty SpinAngleProperty = DependencyProperty.Register(
            "SpinAngle",
            typeof(double),
            typeof(JogDial),
            new PropertyMetadata(0.0, OnSpinAngleChanged)
            );

        /// <summary>
        /// Identifies the <c>Dragging</c> CLR dependency property.
        /// </summary>
        public static readonly DependencyProperty DraggingProperty = DependencyProperty.Register(
            "Dragging",
            typeof(bool),
            typeof(JogDial),
            new PropertyMetadata(false, OnDraggingChanged)
            );

        /// <summary>
        /// The pointer's angle around the centre at the last mouse move of a drag, in degrees.
        /// </summary>
        private double pointerAngle;

        /// <summary>
        /// Raised when the value of the SpinAngle property has changed.
        /// </summary>
        [Category("BeltaRo")]
        public event EventHandler SpinAngleChanged;

        /// <summary>
        /// Raised when the value of the Dragging property has changed.
        /// </summary>
        [Category("BeltaRo")]
        public event EventHandler DraggingChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="JogDial"/> class.
        /// </summary>
        public JogDial()
        {
            this.DefaultStyleKey = typeof(JogDial);
        }

        /// <summary>
        /// Gets or sets the angle the dial is turned by, in degrees, clockwise. This is a
        /// dependency property.
        /// </summary>
        [Category("BeltaRo")]
        public double SpinAngle
        {
            get { return (double)GetValue(SpinAngleProperty); }
            set { SetValue(SpinAngleProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the dial is being dragged. This is a dependency property.
        /// </summary>
        [Category("BeltaRo")]
        public bool Dragging
        {
            get { return (bool)GetValue(DraggingProperty); }
            set { SetValue(DraggingProperty, value); }
        }

        /// <summary>
        /// Begins a drag: the mouse is captured until the button is released.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!CaptureMouse())
                return;
            this.pointerAngle = GetPointerAngle(e);
            Dragging = true;
            e.Handled = true;
        }

        /// <summary>
        /// Turns the dial by the pointer's turn around its centre while dragging.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!Dragging)
                return;
            double angle = GetPointerAngle(e);
            double turn = angle - this.pointerAngle;
            // The angles jump by 360 where the pointer crosses the left of the centre.
            if (turn > 180)
                turn -= 360;
            else if (turn < -180)
                turn += 360;
            this.pointerAngle = angle;
            SpinAngle += turn;
        }

        /// <summary>
        /// Ends the drag by releasing the mouse.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ReleaseMouseCapture();
        }

        /// <summary>
        /// Ends the drag when the mouse is released or taken away.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            Dragging = false;
        }

        /// <summary>
        /// Returns the pointer's angle around the centre of the dial, in degrees, clockwise from
        /// the right.
        /// </summary>
        private double GetPointerAngle(MouseEventArgs e)
        {
            Point position = e.GetPosition(this);
            return Math.Atan2(position.Y - ActualHeight / 2, position.X - ActualWidth / 2) * 180 / Math.PI;
        }

        private static void OnSpinAngleChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            JogDial dial = (JogDial)dependencyObject;
            if (dial.SpinAngleChanged != null)
                dial.SpinAngleChanged(dial, EventArgs.Empty);
        }

        private static void OnDraggingChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            JogDial dial = (JogDial)dependencyObject;
            if (dial.DraggingChanged != null)
                dial.DraggingChanged(dial, EventArgs.Empty);
        }
    }
}
