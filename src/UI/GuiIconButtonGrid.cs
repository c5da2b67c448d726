/*
 * Builds a Rows by Columns grid of icon buttons from a prefab, one GuiIconButtonRow child per row,
 * and binds each button to a GuiView from the GUI manager. Rebuild, run from Awake, destroys the
 * old rows and places new ones vertically according to Origin. Each row then creates and places
 * its own buttons, and views are assigned last in row-major order. Lookups, the first-empty
 * search, clearing and iteration all go through the row objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Input;

namespace IXNOREN.UI
{
    public class GuiIconButtonGrid : GuiBehaviour
    {
        /// <summary>
        /// Indexed by row-major button position. Entries past the end, and Unknown entries, fall
        /// back to a view named after the button.
        /// </summary>
        public List<PredefinedView> PredefinedViews = new();
        public List<GuiResourceType> AllowedResourceTypes = new();
        public List<InputMode> AcceptedInputModes = new();
        public GameObject GuiButtonPrefab;
        public GuiOrigin Origin;
        public int Rows;
        public int Columns;
        public float ColumnMargin;
        public float RowMargin;
        public float ButtonWidth;
        public float ButtonHeight;
        public DragBehaviorType ButtonDragBehavior;
        public DropBehaviorType ButtonDropBehavior;

        private List<GuiIconButtonRow> ButtonRows;

        public int Count => Rows * Columns;
        /// <summary>
        /// Read from this object's RectTransform on each access. Rebuild and the rows use them for
        /// origin offsets.
        /// </summary>
        public float Width => GetComponent<RectTransform>().rect.width;
        public float Height => GetComponent<RectTransform>().rect.height;

        void Awake()
        {
            Rebuild();
        }

        /// <summary>
        /// Column x, row y. Out-of-range coordinates give null instead of throwing.
        /// </summary>
        public GuiIconButton At(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Columns || y >= Rows)
            {
                return null;
            }

            return ButtonRows[y].At(x);
        }

        /// <summary>
        /// Row-major index: with 4 columns, index 6 maps to x 2, y 1.
        /// </summary>
        public GuiIconButton At(int index)
        {
            if (index < 0 || index >= Columns * Rows)
            {
                return null;
            }

            int x = index % Columns;
            int y = index / Columns;
            return At(x, y);
        }

        /// <summary>
        /// Scans row by row, left to right, for the first button whose view holds no resource.
        /// Returns null when every view is filled.
        /// </summary>
        public GuiIconButton GetFirstOpen()
        {
            for (int i = 0; i < Rows; ++i)
            {
                for (int j = 0; j < Columns; ++j)
                {
                    GuiIconButton button = ButtonRows[i].At(j);
                    if (button.GuiView.Resource == null)
                    {
                        return button;
                    }
                }
            }

            return null;
        }

        public virtual void Rebuild()
        {
            TearDown();

            // With 0 rows the grid stays empty after teardown, and At returns null for every
            // position.
            if (Rows == 0)
            {
                return;
            }

            ButtonRows = new List<GuiIconButtonRow>(Rows);
            float gridHeight = Height;
            float rowHeight = ButtonHeight;
            float commonVerticalOffset = 0.0f;
            // Centers the block vertically. Three rows of height 40 with margin 10 give a shift of
            // 50, so the rows sit at 50, 0 and -50.
            if (Origin == GuiOrigin.Center)
            {
                commonVerticalOffset = (Rows - 1) * (ButtonHeight + RowMargin) * 0.5f;
            }
            for (int i = 0; i < Rows; ++i)
            {
                var rowObject = new GameObject(string.Format("Grid Row {0}", i));
                var rowTransform = rowObject.AddComponent<RectTransform>();
                var row = rowObject.AddComponent<GuiIconButtonRow>();
                rowTransform.SetParent(transform);
                rowTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                rowTransform.localPosition = new Vector3(0.0f, CalculateRowYOffset(gridHeight, rowHeight, i) + commonVerticalOffset, 0.0f);

                row.Origin = Origin;
                row.NumColumns = Columns;
                row.ParentGrid = this;
                row.ButtonDragBehavior = ButtonDragBehavior;
                row.ButtonDropBehavior = ButtonDropBehavior;
                // Each row gets its own new set built from the grid's input mode list.
                row.AcceptedInputModes = new HashSet<InputMode>(AcceptedInputModes);
                row.Rebuild();
                ButtonRows.Add(row);
            }

            // Views are bound only after every row exists, because SetViews reaches buttons
            // through At.
            SetViews();
        }

        private void SetViews()
        {
            int buttonIndex = 0;
            GuiResourceType[] allowedResources = AllowedResourceTypes.ToArray();

            for (int i = 0; i < Rows; ++i)
            {
                for (int j = 0; j < Columns; ++j)
                {
                    GuiIconButton button = At(j, i);
                    if (button == null)
                    {
                        // Advanced even for missing buttons, so PredefinedViews entries stay
                        // aligned with grid positions.
                        ++buttonIndex;
                        continue;
                    }
                    
                    PredefinedView predefinedView = PredefinedView.Unknown;
                    if (buttonIndex < PredefinedViews.Count)
                    {
                        predefinedView = PredefinedViews[buttonIndex];
                    }
                    // This name doubles as the view key below, so it depends on the grid's
                    // GameObject name and the cell, as in "Bag (2, 1)".
                    button.gameObject.name = string.Format("{0} ({1}, {2})", gameObject.name, j, i);
                    if (predefinedView != PredefinedView.Unknown)
                    {
                        button.SetWatchedView(GuiManager.Instance.Views.GetOrCreateView(predefinedView, allowedResources));
                    }
                    else
                    {
                        button.SetWatchedView(GuiManager.Instance.Views.GetOrCreateView(button.gameObject.name, allowedResources));
                    }
                    ++buttonIndex;
                }
            }
        }

        /// <summary>
        /// Unity defers Destroy to the end of the frame, so old rows stay on as children until
        /// then. The list itself is cleared at once.
        /// </summary>
        private void TearDown()
        {
            if (ButtonRows == null || ButtonRows.Count == 0)
            {
                return;
            }

            foreach (var row in ButtonRows)
            {
                Destroy(row.gameObject);
            }

            ButtonRows.Clear();
        }

        /// <summary>
        /// Row 0 sits at 0 and each further row is one ButtonHeight plus RowMargin lower. TopLeft
        /// shifts every row up by half the grid height minus half a row height; grid height 200 and
        /// row height 40 put row 0 at 80.
        /// </summary>
        private float CalculateRowYOffset(float gridHeight, float rowHeight, int i)
        {
            float zeroYOffset = -(ButtonHeight + RowMargin) * i;
            switch (Origin)
            {
                case GuiOrigin.TopLeft:
                    return zeroYOffset + gridHeight * 0.5f - rowHeight * 0.5f;
                default:
                    return zeroYOffset;
            }
        }

        /// <summary>
        /// Does nothing before the first build; otherwise each row clears its buttons' views.
        /// </summary>
        public void ClearAllViews()
        {
            if (ButtonRows == null)
            {
                return;
            }

            foreach (GuiIconButtonRow row in ButtonRows)
            {
                row.ClearAllViews();
            }
        }
        public void ForEach(Action<GuiIconButton> action)
        {
            if (ButtonRows == null)
            {
                return;
            }

            foreach (GuiIconButtonRow row in ButtonRows)
            {
                row.ForEach(action);
            }
        }
    }
}
