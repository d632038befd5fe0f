/*
 * Builds and manages a vertical stack of rows in a TableLayoutPanel, one row per AsyncDataLoader,
 * with each row made of a caption label above a drawing canvas. Add creates the nested view and
 * appends a fixed-height row. It indexes the view both by position in a list and by loader name in
 * a hashtable, and the name-based getters and setters work through that hashtable. Mouse events
 * and caption actions on a view are forwarded to the owning layout, which passes mouse events on
 * to whichever public delegates are set and resizes rows when a view is shown or hidden. The
 * table's Height is kept equal to the sum of its row heights, and SizeChangedDelegate fires after
 * each show or hide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WindowsFormExtensions;

namespace BioTagger
{
    public class ADLDataLayout
    {
        /// <summary>
        /// One row of the layout: a container panel holding a caption label at the top and a canvas
        /// directly below it, tied to one loader and to its row index in the table.
        /// </summary>
        public class ADLDataView
        {
            // Layout
            private const int LEFT_MARGIN = 10;
            private const int TOP_MARGIN = 5;
            private const int RIGHT_MARGIN = 0;
            private const int BOTTOM_MARGIN = 4;
            private const int WIDTH = 750;
            public const int LABEL_HEIGHT = 16;
            /// <summary>
            /// HEIGHT is the full row height while shown; a hidden row keeps HEIGHT - PANEL_HEIGHT,
            /// 105 - 80 = 25 pixels, which still fits the 16-pixel caption.
            /// </summary>
            public const int PANEL_HEIGHT = 80;
            public const int HEIGHT = 105;

            // Properties
            public int Position { get; internal set; }
            public AsyncDataLoader AsyncDataLoader { get; internal set; }

            // Private fields
            private readonly ADLDataLayout mmADLDataLayout;
            private readonly Panel mmContainerPanel;
            private readonly OptionalCapsLabel mmCaptionLabel;
            private readonly LayeredCanvas mmViewPanel;

            // Accessors
            public Panel Container
            {
                get
                {
                    return mmContainerPanel;
                }
            }
            public OptionalCapsLabel Caption
            {
                get
                {
                    return mmCaptionLabel;
                }
            }
            public LayeredCanvas Panel
            {
                get
                {
                    return mmViewPanel;
                }
            }
            public bool Visible
            {
                get
                {
                    // Reports the canvas visibility, which SetVisible keeps in step with the
                    // loader flag and the caption's minimized state.
                    return mmViewPanel.Visible;
                }
                set
                {
					// Setting this changes only the view itself; the table row keeps its height
					// unless the layout's private SetVisible is also called.
					SetVisible(value);
                }
            }

            public ADLDataView(ADLDataLayout layout, int pos, AsyncDataLoader async)
            {
                mmADLDataLayout = layout;
                Position = pos;
                AsyncDataLoader = async;

                // ContainerPanel
                mmContainerPanel = new Panel();
                mmContainerPanel.Location = new Point(0, 0);
                mmContainerPanel.Margin = new Padding(LEFT_MARGIN, TOP_MARGIN, RIGHT_MARGIN, BOTTOM_MARGIN);
                mmContainerPanel.Size = new Size(WIDTH, HEIGHT);

                // CaptionLabel
                mmCaptionLabel = new OptionalCapsLabel();
                mmCaptionLabel.BackColor = Color.DimGray;
                mmCaptionLabel.CapsColor = DeviceConfig.GetDeviceColor(async);
                mmCaptionLabel.ForeColor = Color.White;
                mmCaptionLabel.Location = new Point(0, 0);
                mmCaptionLabel.Padding = new Padding(LEFT_MARGIN, 0, 0, 0);
                mmCaptionLabel.Size = new Size(WIDTH, LABEL_HEIGHT);
                // Caption and canvas take tab indexes 2*pos and 2*pos+1, so rows interleave in
                // order; row 2 gets 4 and 5.
                mmCaptionLabel.TabIndex = pos * 2;
                mmCaptionLabel.Text = async.Name;
                mmCaptionLabel.TextAlign = ContentAlignment.MiddleLeft;
                mmCaptionLabel.Font = new Font("Arial", 9, FontStyle.Bold);
                mmCaptionLabel.MinimizeBox = true;
                // Minimizing or picking an option on the caption calls back into this view, and
                // the options offered are the loader's DrawOptions.
                mmCaptionLabel.OnMinimizeDelegate = Label_Minimize;
                mmCaptionLabel.OnOptionDelegate = Label_SelectOption;
                mmCaptionLabel.Options = async.DrawOptions;

                // ViewPanel
                mmViewPanel = new LayeredCanvas();
                ((System.ComponentModel.ISupportInitialize)(this.mmViewPanel)).BeginInit();
                mmViewPanel.BackColor = Color.White;
                // The canvas starts just below the 16-pixel caption and fills the remaining 80
                // pixels of the row's drawing area.
                mmViewPanel.Location = new Point(0, LABEL_HEIGHT);
                mmViewPanel.Size = new Size(WIDTH, PANEL_HEIGHT);
                mmViewPanel.TabIndex = pos * 2 + 1;
                mmViewPanel.MouseDown += new MouseEventHandler(Panel_MouseDown);
                mmViewPanel.MouseMove += new MouseEventHandler(Panel_MouseMove);
                mmViewPanel.MouseUp += new MouseEventHandler(Panel_MouseUp);
                mmViewPanel.MouseDoubleClick += new MouseEventHandler(Panel_MouseDoubleClick);
                ((System.ComponentModel.ISupportInitialize)(mmViewPanel)).EndInit();

                // Add
                mmContainerPanel.Controls.Add(mmCaptionLabel);
                mmContainerPanel.Controls.Add(mmViewPanel);
            }

            public void SetVisible(bool visible)
            {
                // The loader's Visible flag is set before AsyncRead is called, so that call runs
                // with the new state; the caption's minimized state is always the opposite of
                // visible, and the canvas is invalidated so it repaints.
                AsyncDataLoader.Visible = visible;
                AsyncDataLoader.AsyncRead();
                mmViewPanel.Visible = visible;
                mmCaptionLabel.Minimize = !visible;
                mmViewPanel.Invalidate();
            }

            private void Label_Minimize(object sender, bool minimize)
            {
                // Goes through the layout rather than calling SetVisible here, so the table row is
                // resized as well; minimize true means hide.
                mmADLDataLayout.ADLDataView_Visible(this, !minimize);
            }
            private void Label_SelectOption(object sender, string optionName)
            {
                // Stores the chosen caption option as the loader's DrawOption, which the loaders'
                // Draw methods read to pick their vertical range.
                AsyncDataLoader.DrawOption = optionName;
            }

            private void Panel_MouseDown(object sender, MouseEventArgs e)
            {
                // Each mouse handler hands the layout this view as well as the event, so
                // subscribers know which row was used.
                mmADLDataLayout.ADLDataView_MouseDown(this, sender, e);
            }
            private void Panel_MouseMove(object sender, MouseEventArgs e)
            {
                mmADLDataLayout.ADLDataView_MouseMove(this, sender, e);
            }
            private void Panel_MouseUp(object sender, MouseEventArgs e)
            {
                mmADLDataLayout.ADLDataView_MouseUp(this, sender, e);
            }
            private void Panel_MouseDoubleClick(object sender, MouseEventArgs e)
            {
                mmADLDataLayout.ADLDataView_MouseDoubleClick(this, sender, e);
            }
        }

        /// <summary>
        /// Receivers of mouse events from any row; a null delegate means that event is ignored.
        /// </summary>
        public delegate void delegatePanelMouseEvent(ADLDataView view, MouseEventArgs e);
        public delegatePanelMouseEvent MouseDownDelegate;
        public delegatePanelMouseEvent MouseMoveDelegate;
        public delegatePanelMouseEvent MouseUpDelegate;
        public delegatePanelMouseEvent MouseDoubleClickDelegate;

        /// <summary>
        /// Raised after a row is shown or hidden, once the table height has been updated.
        /// </summary>
        public delegate void delegateSizeChanged(ADLDataLayout that);
        public delegateSizeChanged SizeChangedDelegate;

        private readonly TableLayoutPanel mmTableLayoutPanel;

        private readonly List<ADLDataView> mmADLDataViews = new List<ADLDataView>();
        /// <summary>
        /// Maps loader name to view; an unknown name returns null, which every name-based accessor
        /// below treats as absent.
        /// </summary>
        private readonly Hashtable mmADLDataViewHash = new Hashtable();

        // Constrouctor
        public ADLDataLayout(FormMain parent, TableLayoutPanel layout)
        {
            mmTableLayoutPanel = layout;
            // The table starts at zero height and grows by one row height per Add.
            mmTableLayoutPanel.Height = 0;
        }

        public void Clear()
        {
            mmTableLayoutPanel.Height = 0;
            mmADLDataViews.Clear();
            mmADLDataViewHash.Clear();
            mmTableLayoutPanel.Controls.Clear();
        }
        public int Add(AsyncDataLoader async)
        {
            // Add an entry
            int position = mmADLDataViews.Count;
            // The new row index is the current count, so positions run 0, 1, 2 in Add order and
            // match the RowStyles indices.
            ADLDataView adlDataView = new ADLDataView(this, position, async);

            // Update panel
            mmTableLayoutPanel.Controls.Add(adlDataView.Container, 0, position);

            // Every row is added at the shown height, so the table grows by 105 pixels per loader.
            mmTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, ADLDataView.HEIGHT));
            mmTableLayoutPanel.RowStyles[position].Height = ADLDataView.HEIGHT;
            mmTableLayoutPanel.Height += ADLDataView.HEIGHT;

            // Realtain adlDataView
            mmADLDataViews.Add(adlDataView);
            // Hashtable.Add throws on a duplicate key, so loader names must be unique within the
            // layout.
            mmADLDataViewHash.Add(async.Name, adlDataView);

            return position;
        }
        public string[] GetNames()
        {
            // Names come out in row order.
            return Array.ConvertAll(mmADLDataViews.ToArray(), x => x.AsyncDataLoader.Name);
        }
        public LayeredCanvas GetCanvas(string name)
        {
            ADLDataView adlDataView = (ADLDataView)mmADLDataViewHash[name];
            if (adlDataView == null)
                return null;
            return adlDataView.Panel;
        }
        public bool GetVisible(string name)
        {
            ADLDataView adlDataView = (ADLDataView)mmADLDataViewHash[name];
            if (adlDataView == null)
                return false;
            return adlDataView.Visible;
        }
        public void SetVisible(string name, bool value)
        {
            ADLDataView adlDataView = (ADLDataView)mmADLDataViewHash[name];
            if (adlDataView != null)
            {
                // Setting Visible updates the view, and the private overload then resizes its row
                // and raises SizeChangedDelegate.
                adlDataView.Visible = value;
                SetVisible(adlDataView, value);
            }
        }
        private void SetVisible(ADLDataView adlDataView, bool value)
        {
            adlDataView.SetVisible(value);
            // The table height is adjusted by the difference between the new and old row heights,
            // which keeps it equal to the sum of the rows; hiding a shown row changes it by 25 -
            // 105 = -80.
            int prevHeight = (int)mmTableLayoutPanel.RowStyles[adlDataView.Position].Height;
            int height = value ? ADLDataView.HEIGHT : (ADLDataView.HEIGHT - ADLDataView.PANEL_HEIGHT);
            mmTableLayoutPanel.RowStyles[adlDataView.Position].Height = height;
            mmTableLayoutPanel.Height += (height - prevHeight);

            if (SizeChangedDelegate != null)
                SizeChangedDelegate(this);
        }
        public string GetOption(string name)
        {
            ADLDataView adlDataView = (ADLDataView)mmADLDataViewHash[name];
            // An unknown name gives an empty option rather than null.
            if (adlDataView == null)
                return string.Empty;
            return adlDataView.Caption.SelectedOption;
        }
        public void SetOption(string name, string value)
        {
            ADLDataView adlDataView = (ADLDataView)mmADLDataViewHash[name];
            if (adlDataView != null)
            {
                adlDataView.Caption.SelectedOption = value;
            }
        }

        /// <summary>
        /// Called by a view when its caption is minimized or restored.
        /// </summary>
        private void ADLDataView_Visible(ADLDataView adlDataView, bool visible)
        {
            SetVisible(adlDataView, visible);
        }

        private void ADLDataView_MouseDown(ADLDataView adlDataView, object sender, MouseEventArgs e)
        {
            // Each forwarder passes the view and the event on, and drops the sender.
            if (MouseDownDelegate != null)
                MouseDownDelegate(adlDataView, e);
        }
        private void ADLDataView_MouseMove(ADLDataView adlDataView, object sender, MouseEventArgs e)
        {
            if (MouseMoveDelegate != null)
                MouseMoveDelegate(adlDataView, e);
        }
        private void ADLDataView_MouseUp(ADLDataView adlDataView, object sender, MouseEventArgs e)
        {
            if (MouseUpDelegate != null)
                MouseUpDelegate(adlDataView, e);
        }
        private void ADLDataView_MouseDoubleClick(ADLDataView adlDataView, object sender, MouseEventArgs e)
        {
            if (MouseDoubleClickDelegate != null)
                MouseDoubleClickDelegate(adlDataView, e);
        }
    }
}
