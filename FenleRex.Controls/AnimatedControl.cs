/*
 * Drives an opening animation for a content control whose template defines "Closed" and "Open"
 * visual states, playing it once the control loads outside the designer.
 */
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;

namespace FenleRex.Controls
{
    [TemplateVisualState(Name = "Closed", GroupName = "WindowStates")]
    [TemplateVisualState(Name = "Open", GroupName = "WindowStates")]
    public class AnimatedControl : ContentControl
    {
        static AnimatedControl()
        {
            // Lets a theme style keyed on this type supply the template that defines both states.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AnimatedControl), new FrameworkPropertyMetadata(typeof(AnimatedControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Loaded += (s, e) =>
            {
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    Animate();
                }
            };
        }

        public void Animate()
        {
            // Entering Closed first means Open is always a real state change, so its transition
            // replays even if the control was already open.
            Closed();
            Open();
        }
        public void Open()
        {            
            VisualStateManager.GoToState(this, "Open", true);
        }
        public void Closed()
        {            
            VisualStateManager.GoToState(this, "Closed", true);
        }

      
    }
}
