/*
 * Wraps a single child view so the user can zoom it with a pinch and, once it is zoomed, drag it
 * with a pan. Both gesture recognizers sit on the wrapper, while every transform (Scale, anchor,
 * TranslationX/Y) is applied to Content. The two handlers share currentScale and the
 * xOffset/yOffset pair. Each gesture starts from the translation saved when the previous pinch or
 * pan completed, and writes its own final translation back on Completed. Zoom never drops below 1,
 * and panning does nothing until Content is scaled.
 */
using System;
using LoyaltyApp.Dravonix.Popup;
using Xamarin.Forms;
using static Xamarin.Forms.Device;

namespace LoyaltyApp.Dravonix
{
    public class PinchZoom : ContentView
    {
        /// <summary>
        /// Running zoom level, kept across pinches rather than read back from Content; the pinch
        /// handler keeps it at 1 or more.
        /// </summary>
        double currentScale = 1;
        double startScale = 1;
        /// <summary>
        /// Translation saved at the end of the last pinch or pan; the next gesture builds on these
        /// values rather than on the live TranslationX/Y.
        /// </summary>
        double xOffset = 0;
        double yOffset = 0;

        public PinchZoom()
        {
                var pinchGesture = new PinchGestureRecognizer();
                pinchGesture.PinchUpdated += PinchUpdated;
                GestureRecognizers.Add(pinchGesture);

                var panGesture = new PanGestureRecognizer();
                panGesture.PanUpdated += OnPanUpdatedAsync;
                GestureRecognizers.Add(panGesture);
        }
        void PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                // Store the current scale factor applied to the wrapped user interface element,
                // and zero the components for the center point of the translate transform.
                startScale = Content.Scale;
                // Anchoring the scale at the top-left corner makes the translation formulas below
                // hold, because they treat the content's left and top edges as the fixed point of
                // scaling.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            if (e.Status == GestureStatus.Running)
            {
                // Calculate the scale factor to be applied.
                currentScale += (e.Scale - 1) * startScale;
                // e.Scale is the change since the previous update, so each update adds its growth
                // multiplied by startScale: from startScale 2, an e.Scale of 1.05 adds 0.1. The
                // result is floored at 1 and has no upper bound.
                currentScale = Math.Max(1, currentScale);

                // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the X pixel coordinate.
                double renderedX = Content.X + xOffset;
                // ScaleOrigin is relative to the wrapper; subtracting the content's relative
                // offset and multiplying by the wrapper-to-content size ratio turns it into a
                // fraction of the content. Example: a 300-wide wrapper and 300-wide content at
                // startScale 1 with no offset give deltaX 0 and deltaWidth 1, so originX equals
                // ScaleOrigin.X.
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (Content.Width * startScale);
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the Y pixel coordinate.
                double renderedY = Content.Y + yOffset;
                double deltaY = renderedY / Height;
                double deltaHeight = Height / (Content.Height * startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                // Calculate the transformed element pixel coordinates.
                double targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                // targetX and targetY shift the content by its growth to the left of and above the
                // pinch point, so that point stays under the fingers: with originX 0.5, width 300
                // and scale grown by 0.2, the content moves 30 pixels left.
                double targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

                // Apply translation based on the change in origin.
                Content.TranslationX = Math.Min(0, Math.Max(targetX, -Content.Width * (currentScale - 1)));
                // Each axis is clamped to the range from -size*(currentScale-1) to 0, so the
                // scaled content never leaves a gap at the wrapper's edges: at width 300 and scale
                // 2, TranslationX stays between -300 and 0.
                Content.TranslationY = Math.Min(0, Math.Max(targetY, -Content.Height * (currentScale - 1)));

                // Apply scale factor
                Content.Scale = currentScale;

                if (currentScale == startScale)
                {
                    ImagePopup imagePopup = new ImagePopup();
                    imagePopup.ClosePopup();
                }
            }
            if (e.Status == GestureStatus.Completed)
            {
                // Store the translation applied during the pan
                xOffset = Content.TranslationX;
                // Offsets are saved only on Completed, so a cancelled pinch leaves the previous
                // offsets in place.
                yOffset = Content.TranslationY;
            }
        }
        public async void OnPanUpdatedAsync(object sender, PanUpdatedEventArgs e)
        {
            // Panning is ignored while the content is unzoomed, which includes every time a pinch
            // has returned the scale to its floor of 1.
            if (Content.Scale == 1) return;
            switch (e.StatusType)
            {
                case GestureStatus.Running:

                    // TotalX and TotalY are cumulative since the pan began, so they are added to
                    // the offsets saved at the last completion rather than to the current
                    // translation.
                    double newX = e.TotalX * this.Scale + xOffset;
                    double newY = e.TotalY * this.Scale + yOffset;
                    var width = Content.Width * Content.Scale;
                    var height = Content.Height * Content.Scale;
                    // An axis can scroll only when the scaled content is larger than the main page
                    // on that axis; otherwise its translation is reset to 0 below.
                    var canMoveX = width > Application.Current.MainPage.Width;
                    var canMoveY = height > Application.Current.MainPage.Height;


                    if (canMoveX)
                    {
                        // These bounds are measured against the main page, not the pinch clamp: a
                        // 400-wide page with 300-wide content at scale 2 gives width 600, minX
                        // -(600-200) = -400 and maxX min(200, 300) = 200.
                        var minX = (width - Application.Current.MainPage.Width / 2) * -1;
                        var maxX = Math.Min(Application.Current.MainPage.Width / 2, width / 2);

                        if (newX < minX)
                        {
                            newX = minX;
                        }
                        if (newX > maxX)
                        {
                            newX = maxX;
                        }
                    }
                    else
                    {
                        newX = 0;
                    }

                    if (canMoveY)
                    {
                        var minY = (height - Application.Current.MainPage.Height / 2) * -1;
                        var maxY = Math.Min(Application.Current.MainPage.Height / 2, height / 2);

                        if (newY < minY)
                        {
                            newY = minY;
                        }
                        if (newY > maxY)
                        {
                            newY = maxY;
                        }
                    }
                    else
                    {
                        newY = 0;
                    }

                    Content.TranslationX = newX;
                    Content.TranslationY = newY;
                    break;

                case GestureStatus.Completed:
                    // Store the translation applied during the pan
                    xOffset = Content.TranslationX;
                    yOffset = Content.TranslationY;
                    break;
            }
        }       
    }
}
