/*
 * Lets the user copy an existing compose preset into the first empty preset slot. The constructor
 * names the new preset after the first null slot and lists the existing presets. Add parses both
 * names back to ComposePreset values and stores a clone of the chosen preset in the new slot.
 */
using System;
using System.Windows;
using WELLERO.Model;
using System.Collections.Generic;
using ALDADEX.HED;


namespace ALDADEX.Dialogs
{
	public partial class AddPresetDialog : Window
	{
        private HEDComposeSerializationHelper iHedXML;

		public AddPresetDialog(HEDComposeSerializationHelper hedXML)
		{
            iHedXML = hedXML;
			this.InitializeComponent();
            for (int i = 0; i < VEProperties.PresetCount; i++)
            {
                if (iHedXML.Presets[i] == null)
                {
                    // With slots 0 and 1 filled and slot 2 null, the new name is the ComposePreset
                    // name for value 2. If no slot is null, the text stays empty and Add closes
                    // without changes.
                    textBlockNewPresetName.Text = Enum.GetName(typeof(ComposePreset),i);
                    break;
                }
            }

            int j = 0;
            List<string> presets = new List<string>();
            foreach (Preset p in iHedXML.ActivePresets)
            {
                // Names come from position only: the k-th active preset is listed under the enum
                // name with value k.
                presets.Add(Enum.GetName(typeof(ComposePreset), j));
                j++;
            }
            comboBoxExisitingPresets.ItemsSource = presets;
            comboBoxExisitingPresets.SelectedIndex = 0;
		}

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(textBlockNewPresetName.Text))
            {
                this.Close();
                return;
            }
            ComposePreset cp1 = (ComposePreset) Enum.Parse(typeof(ComposePreset),comboBoxExisitingPresets.SelectedValue.ToString());
            Preset p = iHedXML.GetSpecifiedPreset(cp1);

            ComposePreset cp2 = (ComposePreset)Enum.Parse(typeof(ComposePreset), textBlockNewPresetName.Text);
            iHedXML.Presets[(int)cp2] = (Preset) p.Clone();

            this.Close();
        }

       

	}
}
