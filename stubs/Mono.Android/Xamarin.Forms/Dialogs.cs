// Stands in for the dialogs of Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android):
// DisplayAlert and DisplayActionSheet open one. Nothing is drawn: each dialog is printed and stays
// open until it is answered with one of its buttons (tests answer it through Dialogs.Open).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>An open alert or action sheet.</summary>
    public sealed class OpenDialog
    {
        readonly Action<string> answer;

        internal OpenDialog(string title, string message, IReadOnlyList<string> buttons, Action<string> answer)
        {
            Title = title;
            Message = message;
            Buttons = buttons;
            this.answer = answer;
        }

        public string Title { get; }

        public string Message { get; }

        /// <summary>The buttons, in the order shown.</summary>
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>Taps a button: the dialog closes and the app gets the answer on the main thread.</summary>
        public void Answer(string button)
        {
            if (!Buttons.Contains(button))
                throw new ArgumentException($"The dialog \"{Title}\" has no button \"{button}\".", nameof(button));
            if (!Dialogs.Close(this))
                throw new InvalidOperationException($"The dialog \"{Title}\" is no longer open.");
            Console.WriteLine($"[android] dialog answered: {button}");
            new Handler(Looper.MainLooper).Post(() => answer(button));
        }

        public override string ToString() => $"{Title}: {Message} [{string.Join("] [", Buttons)}]";
    }

    public static class Dialogs
    {
        static readonly object subscriber = new object();
        static readonly List<OpenDialog> open = new List<OpenDialog>();
        static bool subscribed;

        /// <summary>The dialogs open now, the last opened last.</summary>
        public static IReadOnlyList<OpenDialog> Open
        {
            get { lock (open) return open.ToList(); }
        }

        /// <summary>Raised on the main thread when a dialog opens.</summary>
        public static event Action<OpenDialog> Opened;

        internal static void Subscribe()
        {
            if (subscribed)
                return;
            subscribed = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
            {
                var buttons = new List<string>();
                if (args.Accept != null)
                    buttons.Add(args.Accept);
                buttons.Add(args.Cancel);
                Show("alert", new OpenDialog(args.Title, args.Message, buttons, b => args.SetResult(b == args.Accept)));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                var buttons = new List<string>();
                if (args.Destruction != null)
                    buttons.Add(args.Destruction);
                buttons.AddRange(args.Buttons.Where(b => b != null));
                if (args.Cancel != null)
                    buttons.Add(args.Cancel);
                Show("action sheet", new OpenDialog(args.Title, null, buttons, args.SetResult));
            });
        }

        static void Show(string kind, OpenDialog dialog)
        {
            lock (open)
                open.Add(dialog);
            Console.WriteLine($"[android] {kind}: {dialog}");
            Opened?.Invoke(dialog);
        }

        internal static bool Close(OpenDialog dialog)
        {
            lock (open)
                return open.Remove(dialog);
        }
    }
}
