using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Dialogs through DialogBase: opening under a parent and on the stack, the OK button's
    /// handler, hiding and the result handed to onHide. The engine loop is process-wide state,
    /// so these tests share the "PlayerLoop" collection and do not run in parallel with it.
    /// </summary>
    [Collection("PlayerLoop")]
    public class DialogTests
    {
        readonly Transform canvas;

        public DialogTests()
        {
            // A fresh folder per test keeps saved files from one test out of the next.
            string persistent = Path.Combine(Path.GetTempPath(), "dialog-tests-" + Guid.NewGuid().ToString("N"));
            PlayerLoop.Initialize(AppContext.BaseDirectory, persistent);
            PlayerLoop.Paced = false;
            // The dialog stack outlives a test, so any dialog left over from an earlier one is
            // cleared first.
            DialogBase.RemoveInstance();
            // The open sound of a dialog goes through the AudioManager.
            new GameObject("AudioManager").AddComponent<AudioManager>();
            canvas = new GameObject("Canvas").transform;
        }

        static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                PlayerLoop.RunFrame();
            }
        }

        static WarningDialog.Args Args(string message)
        {
            return new WarningDialog.Args("OK", "Cancel", message, false);
        }

        [Fact]
        public void WarningDialogOkHidesItAndHandsTheResultToOnHide()
        {
            int calls = 0;
            DialogBase.DialogResult received = null;
            WarningDialog.ShowDialog(canvas, result => { calls++; received = result; }, Args("Retry?"), DialogBase.DialogAnimeType.None);

            WarningDialog dialog = DialogBase.GetTopDialog() as WarningDialog;
            Assert.NotNull(dialog);
            Assert.Same(canvas, dialog.transform.parent);
            Assert.Equal(new DialogBase[] { dialog }, DialogBase.DialogStack);
            Assert.Equal("Retry?", dialog.transform.Find("message").GetComponent<Text>().text);
            // Even with no animation, the dialog is ready only after two frames.
            Frames(2);
            Assert.True(dialog.IsReady());

            dialog.OnClickOk();
            // onHide is not run inside the click; the hide completes over the next frames.
            Assert.Equal(0, calls);
            Frames(2);

            Assert.Equal(1, calls);
            Assert.Equal(WarningDialog.ResultType.Ok, Assert.IsType<WarningDialog.Result>(received).resultType);
            Assert.Empty(DialogBase.DialogStack);
            // Unity's == treats a destroyed object as null, so this checks that the hidden dialog
            // was destroyed while the reference is still held.
            Assert.True(dialog == null);
            Assert.Equal(0, canvas.childCount);
        }

        [Fact]
        public void TheLastDialogOpenedIsOnTopUntilItHides()
        {
            // The generic ShowDialog is used here to open with Scaling and no onHide.
            WarningDialog first = DialogBase.ShowDialog<WarningDialog>("Prefabs/UI/WarningDialog", canvas, null, DialogBase.DialogAnimeType.Scaling);
            WarningDialog.ShowDialog(canvas, null, Args("second"));
            WarningDialog second = DialogBase.GetInstance<WarningDialog>();

            Assert.NotSame(first, second);
            Assert.Same(second, DialogBase.GetTopDialog());
            Assert.Equal(new DialogBase[] { first, second }, DialogBase.DialogStack);

            object hiddenWith = null;
            second.Hide(result => hiddenWith = result);
            Frames(2);
            Assert.IsType<WarningDialog.Result>(hiddenWith);
            Assert.Same(first, DialogBase.GetTopDialog());

            // Scaling: the dialog grows to full size, then shrinks away when hidden.
            Frames(30);
            Assert.True(first.IsReady());
            Assert.Equal(1f, first.transform.Find("m_Offset").localScale.x);
            first.Hide();
            Frames(30);
            Assert.Null(DialogBase.GetTopDialog());
        }

        [Fact]
        public void ADialogWhosePrefabLacksItIsNotOpened()
        {
            // A missing prefab gives null and leaves no stack entry and no child under the parent.
            Assert.Null(DialogBase.ShowDialog<WarningDialog>("Prefabs/UI/NoSuchDialog", canvas, null));
            Assert.Empty(DialogBase.DialogStack);
            Assert.Equal(0, canvas.childCount);
        }
    }
}
