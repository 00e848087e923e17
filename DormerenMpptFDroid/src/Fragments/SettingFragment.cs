/*
 * Provides a titled fragment base and the shared load, edit and submit flow for parameter screens.
 * A subclass assigns ParameterInputs and then calls InitSettings, which wires the submit button
 * and subscribes to each input. User edits add their ParamId to ChangedValues and enable submit.
 * LoadParameterValues reads every input from the device and clears the recorded changes.
 * Submitting lists the changed inputs, asks for confirmation, then writes each one and reads it
 * back. Three flags block overlapping submits and loads and hold back a load requested before the
 * inputs exist.
 */
using Android.Content;
using Android.Widget;
using Dormeren.MpptF.Droid.Components;
using Dormeren.MpptF.TcpProtocol.Command.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Views;
using Android.Support.V4.App;

namespace Dormeren.MpptF.Droid.Fragments
{
    public abstract class TitleFragment : Fragment
    {
        public abstract string Title { get; }
    }
    public abstract class SettingFragment : TitleFragment
    {
        /// <summary>
        /// Set while a submit is running so a second tap is ignored.
        /// </summary>
        private bool OnSubmitting = false;
        /// <summary>
        /// Set when a load is requested before ParameterInputs is assigned; InitSettings then
        /// starts the load.
        /// </summary>
        private bool LoadOnReady = false;
        /// <summary>
        /// Blocks a second load while one is still reading inputs.
        /// </summary>
        private bool TaskNotFinished = false;
        public IEnumerable<IParameterInput> ParameterInputs { get; protected set; }

        /// <summary>
        /// ParamIds edited by the user since the last load, each kept at most once.
        /// </summary>
        private List<ParamId> ChangedValues { get; set; } = new List<ParamId>();
        private Button SubmitButton { get; set; }
        protected void InitSettings(View view)
        {
            SubmitButton = view.FindViewById<Button>(Resource.Id.button_submit);
            // Stays disabled until the user edits an input.
            SubmitButton.Enabled = false;
            SubmitButton.Click += SubmitButton_Click;
            foreach (var item in ParameterInputs)
            {
                item.ValueChanged += Input_ValueChanged;
            }
            if (LoadOnReady)
                LoadParameterValues().ConfigureAwait(false);
        }

        private void SubmitButton_Click(object sender, EventArgs e)
        {
            if (!OnSubmitting)
            {
                OnSubmitting = true;
                var dialog = Utils.ShowLoading(this.Activity, GetString(Resource.String.msg_waiting_please), false);
                // A faulted or cancelled task shows the failure message. A false result shows
                // nothing here, because a cancel needs no message and the "nothing changed" case
                // already reported itself.
                SubmitParameterValues().ContinueWith((t) =>
                {
                    OnSubmitting = false;
                    dialog.Dismiss();
                    if (t.IsCompletedSuccessfully)
                    {
                        if (t.Result)
                        {
                            Utils.ShowSuccess(this.Activity, GetString(Resource.String.msg_parameters_sumbit_sucess));
                        }
                    }
                    else
                    {
                        Utils.ShowFailed(this.Activity, GetString(Resource.String.msg_parameters_sumbit_fail));
                    }
                }).ConfigureAwait(false);
            }
        }
        private void Input_ValueChanged(object sender, ParameterInputEventArgs e)
        {
            // Changes made by the program, such as values read from the device, are ignored, so a
            // load never enables submit.
            if (e.IsUserInput && !ChangedValues.Any(p => p == e.ParamId))
            {
                ChangedValues.Add(e.ParamId);
                SubmitButton.Enabled = true;
            }
        }
        public async Task LoadParameterValues()
        {
            if (ParameterInputs != null && !TaskNotFinished)
            {
                TaskNotFinished = true;
                var dialog = Utils.ShowLoading(this.Activity, GetString(Resource.String.msg_waiting_please), true);
                foreach (var input in ParameterInputs)
                {
                    try
                    {
                        // A failing input shows its own message, and the loop goes on to the rest.
                        await input.UpdateFromDevice();
                    }
                    catch (Exception)
                    {
                        Utils.ShowFailed(this.Activity, string.Format(GetString(Resource.String.msg_parameter_setting_load_fail), input.Label));
                    }
                }
                // After the reads, the shown values match the device, so earlier edits no longer
                // count as pending.
                ChangedValues.Clear();
                this.Activity.RunOnUiThread(() =>
                {
                    SubmitButton.Enabled = false;
                });

                dialog.Dismiss();
                TaskNotFinished = false;
            }
            else
            {
                if (ParameterInputs == null)
                    LoadOnReady = true;
            }
        }
        protected async Task<bool> SubmitParameterValues()
        {
            List<IParameterInput> updateList = new List<IParameterInput>();
            StringBuilder changedContent = new StringBuilder();
            changedContent.AppendLine(GetString(Resource.String.msg_prameters_sumbit_hasChangedValues));
            foreach (var p in ParameterInputs)
            {
                // Inputs with no ParamId, not edited, or with no value are left out of both the
                // update list and the summary.
                if (p.ParamId.HasValue)
                {
                    if (ChangedValues.Contains(p.ParamId.Value))
                    {
                        if (p.Value.HasValue)
                        {
                            updateList.Add(p);
                            changedContent.AppendLine(string.Format(GetString(Resource.String.msg_parameters_sumbit_HasChangedValueAItem), p.Label, p.GetFriendlyValue(p.Value.Value), p.Unit));
                        }
                    }
                }
            }
            if (updateList.Count > 0)
            {
                // Connects the dialog callbacks to an awaitable result: OK completes with true
                // after the writes, and Cancel completes with false.
                TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
                var activity = this.Activity;
                Utils.ShowConfirm(this.Activity, GetString(Resource.String.msg_parameters_sumbit_confirm), changedContent.ToString(), GetString(Resource.String.ok),
                    async (o, e) =>
                    {
                        foreach (var input in updateList)
                        {
                            try
                            {
                                await input.UpdateToDevice();
                                // The id is removed only after the write succeeds, so a failed
                                // write keeps submit enabled. If the read-back after a successful
                                // write fails, the id has already been removed.
                                ChangedValues.Remove(input.ParamId.Value);
                                await input.UpdateFromDevice();
                            }
                            catch (Exception)
                            {
                                Utils.ShowFailed(activity, string.Format(GetString(Resource.String.msg_parameter_setting_update_fail), input.Label));
                                // Waits one second after a failure message before the next write
                                // starts.
                                await Task.Delay(1000);
                            }
                        }
                        if (ChangedValues.Count == 0)
                        {
                            this.SubmitButton.Enabled = false;
                        }
                        tcs.TrySetResult(true);
                    },
                    GetString(Resource.String.cancel),
                    (o, e) => tcs.TrySetResult(false), false, null);
                return await tcs.Task;
            }
            // Reached when no user-edited input currently holds a value.
            Utils.ShowFailed(this.Activity, GetString(Resource.String.msg_parameters_sumbit_noParameterHasChanged));
            return false;
        }
    }
}
