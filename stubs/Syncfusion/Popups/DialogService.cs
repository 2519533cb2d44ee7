// Stand-in for Syncfusion.Blazor.Popups: the dialog service (alert and confirm boxes that SfDialogProvider
// shows), the dialog's events and their arguments.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Popups
{
    /// <summary>
    /// Asks the user through the &lt;SfDialogProvider/&gt; of the layout: each call shows one modal box and
    /// completes when the user answers (calls made while one is open wait their turn).
    /// </summary>
    public class SfDialogService
    {
        internal readonly List<DialogRequest> Pending = new();
        internal event Action Changed;

        /// <summary>Shows the message with OK and Cancel; true when the user chose OK.</summary>
        public Task<bool> ConfirmAsync(string content, string title = null, string okCssClass = null) => Ask(content, title, okCssClass, true);

        /// <summary>Shows the message with OK; completes when the user closes it.</summary>
        public Task AlertAsync(string content, string title = null, string okCssClass = null) => Ask(content, title, okCssClass, false);

        Task<bool> Ask(string content, string title, string okCssClass, bool confirm)
        {
            var request = new DialogRequest { Content = content, Title = title, OkCssClass = okCssClass, Confirm = confirm };
            lock (Pending) Pending.Add(request);
            Changed?.Invoke();
            return request.Answer.Task;
        }

        internal void Answer(DialogRequest request, bool ok)
        {
            lock (Pending) Pending.Remove(request);
            request.Answer.TrySetResult(ok);
            Changed?.Invoke();
        }

        internal DialogRequest Current { get { lock (Pending) return Pending.Count > 0 ? Pending[0] : null; } }
    }

    internal sealed class DialogRequest
    {
        public string Content, Title, OkCssClass;
        public bool Confirm;
        public readonly TaskCompletionSource<bool> Answer = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    public class BeforeOpenEventArgs
    {
        public bool Cancel { get; set; }
    }

    public class DialogEvents : ComponentBase
    {
        [CascadingParameter] SfDialog Parent { get; set; }
        [Parameter] public EventCallback<BeforeOpenEventArgs> OnOpen { get; set; }
        protected override void OnInitialized() { if (Parent != null) Parent.Events = this; }
    }
}
