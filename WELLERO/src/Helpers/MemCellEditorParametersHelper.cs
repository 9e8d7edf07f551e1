/*
 * Parses editor parameter strings for memory-cell value editors into typed settings. Each nested
 * class takes one parameter string in its constructor. GetDefaultValue first pulls out an optional
 * default written in square brackets, and the rest is then split on semicolons. ComboBox keeps the
 * trimmed entries as its item list, while Slider needs exactly three integers for minimum, maximum
 * and frequency. Empty, malformed or non-numeric input surfaces as a
 * MemCellEditorParameterException tagged with the editor type and the offending text.
 */
namespace WELLERO.Helpers
{
    using WELLERO.Model;
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    public static class MemCellEditorParametersHelper
    {
        /// <summary>
        /// The pattern is greedy, so it spans from the first '[' to the last ']': "A;B[x]" yields
        /// defValue "x" and returns "A;B", and "[a]x[b]" yields "a]x[b". Empty brackets throw
        /// instead of yielding an empty default. With no brackets, defValue is null and the input
        /// comes back unchanged.
        /// </summary>
        private static string GetDefaultValue(string input, out string defValue, MemCellValueEditorTypes et)
        {
            Regex regex = new Regex(@"\[(.*)\]");
            Match match = regex.Match(input);
            if (match.Success)
            {
                defValue = match.Groups[1].Value;
                if (string.IsNullOrEmpty(defValue))
                {
                    throw new MemCellEditorParameterException("Editor default parameter is invalid.") { EditorType = et, EditorValue = input };
                }
                return regex.Replace(input, "");
            }
            else
            {
                defValue = null;
                return input;
            }
        }

        public class ComboBox
        {
            public ComboBox(string editorParam)
            {
                // A null or empty parameter is rejected before any parsing, with the raw value
                // kept on the exception.
                if (string.IsNullOrEmpty(editorParam))
                {
                    throw new MemCellEditorParameterException("ComboBox value parameter is invalid.") { EditorType = MemCellValueEditorTypes.OptionListCombo, EditorValue = editorParam };
                }
                string defValue;
                editorParam = MemCellEditorParametersHelper.GetDefaultValue(editorParam, out defValue, MemCellValueEditorTypes.OptionListCombo);
                if (!string.IsNullOrEmpty(defValue))
                {
                    this.DefaultValue = defValue;
                    this.HasDefaultValue = true;
                }
                // RemoveEmptyEntries drops empty slots, so "a;;b;" gives two items. Entries made
                // only of spaces survive the split and become empty strings after trimming. The
                // default is not checked against the item list.
                string[] sArray = editorParam.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                int index = 0;
                while (index < sArray.Length)
                {
                    sArray[index] = sArray[index].Trim();
                    index++;
                }
                this.Items = sArray;
            }

            public string[] Items { get; private set; }

            public bool HasDefaultValue { get; private set; }

            public string DefaultValue { get; private set; }
        }

        public class Slider
        {
            public Slider(string editorParam)
            {
                if (string.IsNullOrEmpty(editorParam))
                {
                    throw new MemCellEditorParameterException("Slider value parameter is invalid.") { EditorType = MemCellValueEditorTypes.SliderValue, EditorValue = editorParam };
                }
                string defValue;
                CultureInfo invariantCulture;
                // The bracketed default is stripped before splitting, e.g. "0;100;5[50]" leaves
                // "0;100;5" with default 50, so the three-part check never sees the brackets.
                editorParam = MemCellEditorParametersHelper.GetDefaultValue(editorParam, out defValue, MemCellValueEditorTypes.SliderValue);
                if (!string.IsNullOrEmpty(defValue))
                {
                    try
                    {
                        invariantCulture = CultureInfo.InvariantCulture;
                        // The default is parsed before the parts are counted, so a bad default is
                        // reported even when the rest is also malformed.
                        this.DefaultValue = int.Parse(defValue, invariantCulture.NumberFormat);
                        this.HasDefaultValue = true;
                    }
                    catch (FormatException exception)
                    {
                        // Only FormatException is wrapped here; a default outside int range raises
                        // OverflowException, which passes through as it is.
                        throw new MemCellEditorParameterException("Slider value default parameter is invalid.", exception) { EditorType = MemCellValueEditorTypes.SliderValue, EditorValue = editorParam };
                    }
                }
                string[] parameters = editorParam.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                // Empty slots are removed before counting, so "0;;100;5" still counts as three
                // parts, while "0;100" or "0;100;5;1" are rejected.
                if (parameters.Length != 3)
                {
                    throw new MemCellEditorParameterException("Slider value parameter is invalid.") { EditorType = MemCellValueEditorTypes.SliderValue, EditorValue = editorParam };
                }
                int index = 0;
                while (index < parameters.Length)
                {
                    parameters[index] = parameters[index].Trim();
                    index++;
                }
                // Parts are trimmed and then parsed with invariant culture in the order minimum,
                // maximum, frequency. No relation between them, such as minimum below maximum, is
                // checked.
                try
                {
                    invariantCulture = CultureInfo.InvariantCulture;
                    this.Minimum = int.Parse(parameters[0], invariantCulture.NumberFormat);
                    invariantCulture = CultureInfo.InvariantCulture;
                    this.Maximum = int.Parse(parameters[1], invariantCulture.NumberFormat);
                    invariantCulture = CultureInfo.InvariantCulture;
                    this.Frequency = int.Parse(parameters[2], invariantCulture.NumberFormat);
                }
                catch (FormatException exception2)
                {
                    throw new MemCellEditorParameterException("Slider value parameter is invalid.", exception2) { EditorType = MemCellValueEditorTypes.SliderValue, EditorValue = editorParam };
                }
            }

            public int Minimum { get; private set; }

            public int Maximum { get; private set; }

            public int Frequency { get; private set; }

            public bool HasDefaultValue { get; private set; }

            public int DefaultValue { get; private set; }
        }
    }
}
