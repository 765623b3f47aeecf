/*
 * Shows the app's settings in this page's controls and writes them back. Plain values map to radio
 * buttons, a check box and sliders. Each enum setting maps to a group of radio buttons, found by
 * walking the page and grouped by GroupName, whose Tags hold enum member names. Settings are
 * loaded when the page becomes ready and on each later Loaded, and saved on every Unloaded.
 */
namespace Mecca
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Phone.Controls;
    using Mecca.Helpers;
    using Mecca.Models;

    public partial class SettingsPage : MeccaPage
    {
        private MeccaSettings _settings;

        public SettingsPage()
        {
            this.InitializeComponent();
        }

        protected override void OnReady()
        {
            this._settings = App.Current.Settings;

            Util.FixIntSlider(this.AlarmSlider);
            Util.FixIntSlider(this.GpsTimeoutSlider);

            // OnReady runs from the page's first Loaded, so the settings are shown now and again on
            // every later Loaded, each time the page is shown again.
            this.loadSettings();
            this.Loaded += (sender, e) => this.loadSettings();
            this.Unloaded += (sender, e) => this.saveSettings();
        }

        private void loadSettings()
        {
            this.TimeFormat12Radio.IsChecked = !this._settings.Use24HoursFormat;
            this.TimeFormat24Radio.IsChecked = this._settings.Use24HoursFormat;
            this.UseLastGPSCheckBox.IsChecked = this._settings.UseLastGps;
            this.GpsTimeoutSlider.Value = this._settings.GpsWaitTimeout;
            this.AlarmSlider.Value = this._settings.AlarmMinutes;

            // These lookups throw KeyNotFoundException if no radio button under LayoutRoot carries
            // one of these group names.
            var radioButtons = this.allRadioButtons();
            setEnum(radioButtons["CalcMethod"], this._settings.CalculationMethod);
            setEnum(radioButtons["JuristicMethod"], this._settings.JuristicMethod);
            setEnum(radioButtons["HighLatMethod"], this._settings.HighLatsCorrection);
        }

        private void saveSettings()
        {
            // GetValueOrDefault reads an unset IsChecked as false, and the int casts drop any
            // fraction of the slider values.
            this._settings.Use24HoursFormat = this.TimeFormat24Radio.IsChecked.GetValueOrDefault();
            this._settings.AlarmMinutes = (int)this.AlarmSlider.Value;
            this._settings.UseLastGps = this.UseLastGPSCheckBox.IsChecked.GetValueOrDefault();
            this._settings.GpsWaitTimeout = (int)this.GpsTimeoutSlider.Value;

            var radioButtons = this.allRadioButtons();
            this._settings.CalculationMethod = getEnum<CalculationMethod>(radioButtons["CalcMethod"]);
            this._settings.JuristicMethod = getEnum<JuristicMethod>(radioButtons["JuristicMethod"]);
            this._settings.HighLatsCorrection = getEnum<HighLatsCorrection>(radioButtons["HighLatMethod"]);
        }

        private TEnum getEnum<TEnum>(IEnumerable<RadioButton> radioButtons)
            where TEnum : struct
        {
            // The first checked button wins; with none checked, the enum's default value is
            // stored.
            var selected = radioButtons.FirstOrDefault(r => r.IsChecked.GetValueOrDefault());

            if (selected == null) return default(TEnum);

            // The parse ignores case, so a Tag need only match a member name up to case, but it
            // must be a string.
            return (TEnum)Enum.Parse(typeof(TEnum), (string)selected.Tag, true);
        }

        private void setEnum<TEnum>(IEnumerable<RadioButton> radioButtons, TEnum value)
            where TEnum : struct
        {
            var strValue = Enum.GetName(typeof(TEnum), value);

            foreach (var button in radioButtons)
            {
                // Unlike getEnum, this compare is case-sensitive, so a Tag must match the member
                // name exactly to show as checked on load.
                button.IsChecked = (string)button.Tag == strValue;
            }
        }

        private IDictionary<string, IEnumerable<RadioButton>> allRadioButtons()
        {
            var allRadios = this.findControls<RadioButton>(this.LayoutRoot);
            // Every radio button found needs a non-null GroupName, since ToDictionary throws on a
            // null key. The lazy search runs in full here, once per load or save.
            return allRadios.GroupBy(g => g.GroupName)
                            .ToDictionary(g => g.Key, g => g.AsEnumerable());
        }

        private IEnumerable<T> findControls<T>(UIElement elem)
            where T : UIElement
        {
            if (elem is T)
            {
                yield return (T)elem;
            }

            // The search descends only into Panels and Pivot item contents; controls inside any
            // other container, such as a Border or ContentControl, are not found.
            if (elem is Panel)
            {
                foreach (var child in ((Panel)elem).Children)
                {
                    foreach (var ctrl in this.findControls<T>(child))
                    {
                        yield return ctrl;
                    }
                }
            }

            if (elem is Pivot)
            {
                foreach (PivotItem pivotItem in ((Pivot)elem).Items)
                {
                    // A RadioButton content is cast straight to T, which holds when T is
                    // RadioButton, as in allRadioButtons.
                    if (pivotItem.Content is RadioButton)
                    {
                        yield return (T)pivotItem.Content;
                    }

                    if (pivotItem.Content is Panel)
                    {
                        foreach (var ctrl in this.findControls<T>((Panel)pivotItem.Content))
                        {
                            yield return ctrl;
                        }
                    }
                }
            }
        }
    }
}
