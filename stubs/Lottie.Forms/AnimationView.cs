// Stand-in for the Lottie.Forms plug-in (not served by NuGet here). Lottie renders animations, which this
// machine has no renderer for: the view keeps the animation name, and a tap on it raises OnClick.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        public string Animation { get; set; }
        public bool Loop { get; set; }
        public bool AutoPlay { get; set; }
        public bool IsPlaying { get; private set; }

        public event EventHandler OnClick;
        public event EventHandler OnPlay;
        public event EventHandler OnFinish;

        public AnimationView()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnClick?.Invoke(this, EventArgs.Empty)) });
        }

        public void Play()
        {
            IsPlaying = true;
            OnPlay?.Invoke(this, EventArgs.Empty);
        }

        public void Pause()
        {
            IsPlaying = false;
        }
    }
}
