/*
 * Creates and lays out one row of icon buttons for a parent grid, copying the grid's drag, drop
 * and input settings onto each button. It also offers indexed lookup, view clearing and iteration.
 * ParentGrid, NumColumns and Origin must be set before Rebuild, which reads the grid's size,
 * prefab and spacing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Input;

namespace IXNOREN.UI
{
    public class GuiIconButtonRow : MonoBehaviour
    {
        public GuiIconButtonGrid ParentGrid;
        public GuiOrigin Origin;
        public int NumColumns;
        public DragBehaviorType ButtonDragBehavior;
        public DropBehaviorType ButtonDropBehavior;
        public HashSet<InputMode> AcceptedInputModes = new();

        private List<GuiIconButton> Buttons;

        /// <summary>
        /// Null for out-of-range indexes or before the first build.
        /// </summary>
        public GuiIconButton At(int index)
        {
            if (index < 0 || Buttons == null || index >= Buttons.Count)
            {
                return null;
            }

            return Buttons[index];
        }

        public void Rebuild()
        {
            TearDown();
            Buttons = new List<GuiIconButton>(NumColumns);

            float gridWidth = ParentGrid.Width;
            for (int i = 0; i < NumColumns; ++i)
            {
                // The prefab needs a RectTransform and a GuiIconButton, both read without null
                // checks.
                var buttonObject = Instantiate(ParentGrid.GuiButtonPrefab);
                buttonObject.name = "Row Button";
                var buttonRect = buttonObject.GetComponent<RectTransform>();
                buttonRect.SetParent(transform);
                buttonRect.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                buttonRect.localPosition = new Vector3(CalculateButtonXOffset(gridWidth, buttonRect.rect.width, i), 0.0f, 0.0f);

                var button = buttonObject.GetComponent<GuiIconButton>();
                button.DragBehavior = ButtonDragBehavior;
                button.DropBehavior = ButtonDropBehavior;
                button.AcceptedInputModes = AcceptedInputModes;
                Buttons.Add(button);
            }
        }

        private void TearDown()
        {
            if (Buttons == null || Buttons.Count == 0)
            {
                return;
            }

            foreach (var button in Buttons)
            {
                Destroy(button.gameObject);
            }

            Buttons.Clear();
        }

        /// <summary>
        /// Steps by the grid's ButtonWidth plus ColumnMargin. TopLeft shifts left by half the grid
        /// width and back right by half this button's own rect width: width 200, spacing 50 and
        /// button width 40 give -80, -30, 20. Other origins start at 0 and step right.
        /// </summary>
        private float CalculateButtonXOffset(float gridWidth, float buttonWidth, int i)
        {
            float zeroXOffset = (ParentGrid.ButtonWidth + ParentGrid.ColumnMargin) * i;
            switch (Origin)
            {
                case GuiOrigin.TopLeft:
                    return zeroXOffset - gridWidth * 0.5f + buttonWidth * 0.5f;
                default:
                    return zeroXOffset;
            }
        }

        public void ClearAllViews()
        {
            foreach (GuiIconButton button in Buttons)
            {
                button?.GuiView.Clear(true);
            }
        }

        /// <summary>
        /// Calls action for each button in column order; nothing happens before the first build.
        /// </summary>
        public void ForEach(Action<GuiIconButton> action)
        {
            if (Buttons == null)
            {
                return;
            }

            foreach (GuiIconButton button in Buttons)
            {
                action.Invoke(button);
            }
        }
    }
}
