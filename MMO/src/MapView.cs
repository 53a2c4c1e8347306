/*
 * Draws the current map in a WinForms user control and lets the user zoom, pan, select features
 * and measure distance, area or angle on it. Zoom is an index into a fixed table of 20 scales. The
 * drawn center is centerPoint minus pan offsets that mouse drags build up. The mouse handlers
 * share flags (mouseDown, panning, measurement type and state), so a press followed by movement
 * pans, while a press and release in place selects and, in measurement mode, places a point. Every
 * change triggers a repaint, and Paint redraws in a set order: map, reference station icons,
 * selection, scale bar, then the measurement overlay with its value label. Screen and map
 * conversions go through static MapLayer methods, and the map, coordinate system and selection
 * come from static members of MainForm and Program.
 */
namespace MMO
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using DevComponents.DotNetBar;
    using GNSS;
    using MapData;
    using MMO.Properties;

    /// <summary>
    /// The view of the current map.
    /// </summary>
    public class MapView : System.Windows.Forms.UserControl
    {
        #region Members

        /// <summary>
        /// Visible scales.
        /// </summary>
        private static double[] scales = { 1e-7, 2e-7, 5e-7, 1e-6, 2e-6, 5e-6, 1e-5,2e-5,5e-5, 1e-4, 2e-4, 5e-4, 1e-3, 2e-3, 5e-3, 1e-2,2e-2,5e-2, 0.1,0.2 };

        /// <summary>
        /// Shared by all instances: grab over empty map, grabbing while a button is held or
        /// panning, target in measurement mode.
        /// </summary>
        private static Cursor grabCursor;
        private static Cursor grabbingCursor;
        private static Cursor targetCursor;

        /// <summary>
        /// Current scale index that points to components of Scales array.
        /// </summary>
        private int scaleIndex = 13;

        /// <summary>
        /// Measurement type.
        /// </summary>
        private MeasurementTypeEnum measurementType = MeasurementTypeEnum.None;

        /// <summary>
        /// Types of measurement.
        /// </summary>
        private enum MeasurementTypeEnum
        {
            /// <summary>
            /// No measurement
            /// </summary>
            None = 0,

            /// <summary>
            /// Distance measurement.
            /// </summary>
            Distance = 1,

            /// <summary>
            /// Area measurement.
            /// </summary>
            Area = 2,

            /// <summary>
            /// Angle measurement.
            /// </summary>
            Angle = 3
        };

        /// <summary>
        /// Current measurement state.
        /// </summary>
        private MeasurementStateEnum measurementState = MeasurementStateEnum.NotStarted;

        /// <summary>
        /// Measurement states.
        /// </summary>
        private enum MeasurementStateEnum
        {
            /// <summary>
            /// Measurement not started yet.
            /// </summary>
            NotStarted = 0,

            /// <summary>
            /// Measurement is in process.
            /// </summary>
            Measuring = 1,

            /// <summary>
            /// Measurement is done.
            /// </summary>
            Done = 2
        };

        /// <summary>
        /// List of map points that are current measurement.
        /// </summary>
        private List<MapData.MapPoint> measurementPoints = new List<MapData.MapPoint>();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList symbolList;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        public DevComponents.DotNetBar.ButtonX zoomOutButton;
        public DevComponents.DotNetBar.ButtonX zoomInButton;
        public DevComponents.DotNetBar.ButtonX zoomToFitButton;
        public DevComponents.DotNetBar.ButtonX distanceButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        public DevComponents.DotNetBar.ButtonX areaButton;
        public DevComponents.DotNetBar.ButtonX angleButton;
        /// <summary>
        /// Map coordinates of the view center before panning. Double-clicks and ZoomToFit move it
        /// and clear the pan offsets.
        /// </summary>
        private MapPoint centerPoint = new MapPoint(0, 0);
        /// <summary>
        /// Screen position of the last press. Any move to a different position while the button is
        /// down counts as panning.
        /// </summary>
        private Point lastMovePoint;
        private bool mouseDown;
        /// <summary>
        /// Set once the mouse moves with a button down, so the release finishes a pan instead of
        /// placing a measurement point.
        /// </summary>
        private bool panning;
        /// <summary>
        /// Pan offsets in map units, built up by drag moves and releases and subtracted from
        /// centerPoint in DrawMap.
        /// </summary>
        private double dxPan;
        private double dyPan;
        /// <summary>
        /// Map position of the press, the fixed origin from which each drag step is measured.
        /// </summary>
        private MapPoint startPanPoint = new MapPoint(0, 0);
        /// <summary>
        /// Scratch target for ScreenToLayer, also reused for the cursor position while a
        /// measurement follows the mouse.
        /// </summary>
        private MapPoint endPanPoint = new MapPoint(0, 0);

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MapView"/> class.
        /// </summary>
        public MapView()
        {
            // Must run first: it creates the child buttons and sets a Hand cursor, which the last
            // line of the constructor replaces with grab.
            this.InitializeComponent();

            // Wheel events only reach the control while it has focus, which MapView_MouseDown
            // requests on Unix.
            this.MouseWheel += new MouseEventHandler(this.MapView_MouseWheel);

            // Cursor(Type, string) loads each .cur file as a resource embedded next to this type.
            // Because the fields are static, each new MapView reloads the shared cursors.
            grabCursor = new System.Windows.Forms.Cursor(this.GetType(), "grab.cur");
            grabbingCursor = new System.Windows.Forms.Cursor(this.GetType(), "grabbing.cur");
            targetCursor = new System.Windows.Forms.Cursor(this.GetType(), "target.cur");

            this.Cursor = grabCursor;
        }

        /// <summary>
        /// Gets the symbols images list.
        /// </summary>
        /// <value>The symbols images list.</value>
        public System.Windows.Forms.ImageList SymbolList
        {
            get { return this.symbolList; }
        }

        /// <summary>
        /// Zooms the view in.
        /// </summary>
        public void ZoomIn()
        {
            // The scale table runs from 1e-7 at index 0 to 0.2 at index 19, so zooming in raises
            // the index. At the last index the call neither changes anything nor repaints.
            if (this.scaleIndex < scales.Length - 1)
            {
                this.scaleIndex++;
                this.Refresh();
            }
        }

        /// <summary>
        /// Zooms the view out.
        /// </summary>
        public void ZoomOut()
        {
            // At index 0, the widest view, the call neither changes anything nor repaints.
            if (this.scaleIndex > 0)
            {
                this.scaleIndex--;
                this.Refresh();
            }
        }

        /// <summary>
        /// Zooms all.
        /// </summary>
        public void ZoomToFit()
        {
            // zoom to map extents
            MapRectangle bounds = new MapRectangle();
            // GetBounds fills bounds by ref. When it returns false, the center and scale stay as
            // they are, but the pan offsets below are still cleared.
            if (MainForm.map.GetBounds(ref bounds))
            {
                this.centerPoint = bounds.Center;
                Graphics graph = this.CreateGraphics();
                // Scales are tried from index 19 downward, and the first whose display area
                // contains the whole bounds is kept. If none does, the loop stops at index 0,
                // which is never tested.
                this.scaleIndex = scales.Length - 1;
                while (this.scaleIndex > 0)
                {
                    // The probe centers on the bounds with no pan offset, matching the offsets
                    // cleared below, so the tested area corresponds to the view that Refresh then
                    // requests.
                    MapLayer.SetTransformParam(graph, this.ClientRectangle, scales[this.scaleIndex], this.centerPoint.x, this.centerPoint.y);
                    if (MapData.MapLayer.DisplayArea.Contains(bounds))
                    {
                        break;
                    }

                    this.scaleIndex--;
                }
                graph.Dispose();
            }

            this.dxPan = 0;
            this.dyPan = 0;
            this.Refresh();
        }

        /// <summary>
        /// Handles click event on zoom in button.
        /// </summary>
        private void ZoomInButton_Click(object sender, System.EventArgs e)
        {
            this.ZoomIn();
        }

        /// <summary>
        /// Handles click event on zoom out button.
        /// </summary>
        private void ZoomOutButton_Click(object sender, System.EventArgs e)
        {
            this.ZoomOut();
        }

        /// <summary>
        /// Handles click event on zoom all button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ZoomToFitButton_Click(object sender, System.EventArgs e)
        {
            this.ZoomToFit();
        }

        /// <summary>
        /// Handles double-clicking on map view.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void MapView_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // While points are being placed, a double-click ends the measurement and keeps every
            // point, including the one following the cursor.
            if (this.IsMeasurementActive() && this.IsMeasuring())
            {
                this.EndMeasurement();
            }
            else
            {
                // Otherwise the clicked map spot becomes the new center and the view zooms in one
                // step, capped at the last scale. The pan offsets are cleared so that the spot
                // itself lands in the middle.
                MapLayer.ScreenToLayer(e.Location, ref this.centerPoint);
                this.dxPan = 0;
                this.dyPan = 0;
                if (this.scaleIndex < scales.Length - 1)
                {
                    this.scaleIndex++;
                }

                this.Refresh();
            }
        }


        /// <summary>
        /// Handles the mouse wheel event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void MapView_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Any non-positive Delta, including 0, zooms out. Each event moves exactly one scale
            // step, however far the wheel turned.
            if (e.Delta > 0)
            {
                this.ZoomIn();
            }
            else
            {
                this.ZoomOut();
            }
        }

        #region Measurement

        /// <summary>
        /// Toggles distance measurement activation button state.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void DistanceButton_Click(object sender, System.EventArgs e)
        {
            // Each measurement button maps its Checked state to its own type or to None, so a
            // click that leaves it unchecked turns measuring off.
            this.ActivateMeasurement(this.distanceButton.Checked == true ? MeasurementTypeEnum.Distance : MeasurementTypeEnum.None);
        }

        /// <summary>
        /// Toggles area measurement activation button state.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void AreaButton_Click(object sender, System.EventArgs e)
        {
            this.ActivateMeasurement(this.areaButton.Checked == true ? MeasurementTypeEnum.Area : MeasurementTypeEnum.None);
        }

        /// <summary>
        /// Toggles angle measurement activation button state.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void AngleButton_Click(object sender, System.EventArgs e)
        {
            this.ActivateMeasurement(this.angleButton.Checked == true ? MeasurementTypeEnum.Angle : MeasurementTypeEnum.None);
        }

        /// <summary>
        /// Activates measurement of appropriate type.
        /// </summary>
        /// <param name="type">The type of the measurement.</param>
        private void ActivateMeasurement(MeasurementTypeEnum type)
        {
            // Any call, even one for the same type, discards the points and returns to NotStarted,
            // so the next click starts a new measurement.
            this.measurementType = type;
            this.measurementState = MeasurementStateEnum.NotStarted;
            this.measurementPoints.Clear();

            // Only the button for the new type keeps its check. With None all three are cleared,
            // which is how a right-click cancel resets the buttons.
            if (this.measurementType != MeasurementTypeEnum.Distance)
            {
                this.distanceButton.Checked = false;
            }

            if (this.measurementType != MeasurementTypeEnum.Area)
            {
                this.areaButton.Checked = false;
            }

            if (this.measurementType != MeasurementTypeEnum.Angle)
            {
                this.angleButton.Checked = false;
            }

            this.Refresh();
        }

        /// <summary>
        /// Determines wether measurement us active.
        /// </summary>
        /// <returns><c>true</c> if measurement active; otherwise, <c>false</c>.</returns>
        private bool IsMeasurementActive()
        {
            return (this.measurementType != MeasurementTypeEnum.None) ? true : false;
        }

        /// <summary>
        /// Determines whether measurement is in process.
        /// </summary>
        /// <returns><c>true</c> if measurement is in process; otherwise, <c>false</c>.</returns>
        private bool IsMeasuring()
        {
            return (this.measurementState == MeasurementStateEnum.Measuring) ? true : false;
        }

        /// <summary>
        /// Determines wether measurement is done.
        /// </summary>
        /// <returns><c>true</c> if measurement is done; otherwise, <c>false</c>.</returns>
        private bool IsMeasurementDone()
        {
            return (this.measurementState == MeasurementStateEnum.Done) ? true : false;
        }

        /// <summary>
        /// Callback to cancel measurement.
        /// </summary>
        private void CancelMeasurement()
        {
            this.ActivateMeasurement(MeasurementTypeEnum.None);
        }

        /// <summary>
        /// Starts the measurement.
        /// </summary>
        /// <param name="point">The point.</param>
        private void StartMeasurement(MapPoint point)
        {
            // The first point is added twice. Entry 0 stays fixed, and entry 1 is the rubber-band
            // end that MoveMeasurement keeps on the cursor, so a segment is drawn right after the
            // first click.
            this.measurementPoints.Clear();
            this.measurementPoints.Add(point);
            this.measurementPoints.Add(point);

            this.measurementState = MeasurementStateEnum.Measuring;

            this.Refresh();
        }

        /// <summary>
        /// Continues the measurement.
        /// </summary>
        /// <param name="point">The point.</param>
        private void StepMeasurement(MapPoint point)
        {
            // For angles the list is vertex, first arm end, second arm end. Click A gives [A, A];
            // click B appends, giving [A, B, B]; moves update the last entry; click C finds three
            // points and ends with the list as it stands, without adding a fourth.
            if (this.measurementType == MeasurementTypeEnum.Angle && this.measurementPoints.Count == 3)
            {
                this.EndMeasurement();
            }
            else
            {
                // Appending fixes the previous last entry where the cursor last left it, and the
                // new entry becomes the one that tracks the cursor.
                this.measurementPoints.Add(point);
                this.Refresh();
            }
        }

        /// <summary>
        /// Moves the measurement.
        /// </summary>
        /// <param name="point">The point.</param>
        private void MoveMeasurement(MapPoint point)
        {
            // Overwriting the last entry, rather than appending, makes the final segment follow
            // the mouse.
            if (this.measurementPoints.Count > 0)
            {
                this.measurementPoints[this.measurementPoints.Count - 1] = point;
            }

            // Invalidate only queues a repaint, unlike the immediate Refresh used elsewhere, so
            // fast mouse moves can share one paint.
            this.Invalidate();
        }

        /// <summary>
        /// Ends the measurement.
        /// </summary>
        private void EndMeasurement()
        {
            // The points and drawing stay on screen. MouseUp ignores clicks until
            // ActivateMeasurement resets the state.
            this.measurementState = MeasurementStateEnum.Done;
            this.Refresh();
        }

        /// <summary>
        /// Draws the measurement.
        /// </summary>
        /// <param name="graph">The graph.</param>
        private void DrawMeasurement(Graphics graph)
        {
            // With fewer than two points nothing has been started, so neither a shape nor a label
            // is drawn.
            if (this.measurementPoints.Count < 2)
            {
                return;
            }

            // convert points from layer to screen coordinates
            Point[] scrPoints = new Point[this.measurementPoints.Count];
            for (int i = 0; i < this.measurementPoints.Count; i++)
            {
                // Points are stored in map coordinates and converted on every paint, so the
                // overlay stays attached to the map through zooming and panning.
                MapLayer.LayerToScreen(this.measurementPoints[i], ref scrPoints[i]);
            }

            double measuredAngle = 0;

            // draw line, polygon or angle of measurement
            Pen mainPen = new Pen(Color.Black, 3);
            // Each shape is stroked twice, first with a 3-pixel black pen and then with the
            // 1-pixel stock white pen on top, giving a white line with a black edge. The stock pen
            // is not disposed.
            Pen backPen = Pens.White;

            // Light gray at alpha 128 of 255, so the map shows through filled areas and angle
            // sectors.
            Brush fillBrush = new SolidBrush(Color.FromArgb(128, Color.LightGray));

            switch (this.measurementType)
            {
                case MeasurementTypeEnum.Distance:
                    {
                        graph.DrawLines(mainPen, scrPoints);
                        graph.DrawLines(backPen, scrPoints);
                    }

                    break;
                case MeasurementTypeEnum.Area:
                    {
                        // With Alternate mode, regions enclosed an even number of times stay
                        // unfilled, so a self-crossing outline shows gaps.
                        graph.FillPolygon(fillBrush, scrPoints, FillMode.Alternate);
                        graph.DrawPolygon(mainPen, scrPoints);
                        graph.DrawPolygon(backPen, scrPoints);
                    }

                    break;
                case MeasurementTypeEnum.Angle:
                    {
                        // With two points, just after the first click, the angle stays 0 and only
                        // the first arm is drawn below.
                        if (scrPoints.Length >= 3)
                        {
                            Size vector1 = new Size(scrPoints[1].X - scrPoints[0].X, scrPoints[1].Y - scrPoints[0].Y);
                            Size vector2 = new Size(scrPoints[2].X - scrPoints[0].X, scrPoints[2].Y - scrPoints[0].Y);

                            // Screen Y grows downward, so Atan2 gives angles that increase
                            // clockwise, the direction GDI+ uses for pie angles. Example: an arm
                            // along (10, 0) gives 0°, one along (0, 10) gives 90°, and the pie
                            // sweeps 90° clockwise from the first arm to the second.
                            double startAngle = 180 * Math.Atan2(vector1.Height, vector1.Width) / Math.PI;
                            double endAngle = 180 * Math.Atan2(vector2.Height, vector2.Width) / Math.PI;
                            measuredAngle = endAngle - startAngle;
                            // Normalizing to 0 through 360 makes the result the clockwise sweep
                            // from arm 1 to arm 2. For arms at 90° and 0°, the raw -90 becomes
                            // 270.
                            if (measuredAngle < 0)
                            {
                                measuredAngle += 360;
                            }

                            if (measuredAngle > 0)
                            {
                                // The radius is the first arm's length in pixels, truncated, and
                                // the bounding square is centered on the vertex, so the arc passes
                                // near the first arm's end.
                                int radius = (int)Math.Sqrt((vector1.Width * vector1.Width) + (vector1.Height * vector1.Height));
                                Rectangle arcRect = new Rectangle(Point.Subtract(scrPoints[0], new Size(radius, radius)), new Size(2 * radius, 2 * radius));

                                graph.FillPie(fillBrush, arcRect, (float)startAngle, (float)measuredAngle);
                                graph.DrawPie(mainPen, arcRect, (float)startAngle, (float)measuredAngle);
                                graph.DrawPie(backPen, arcRect, (float)startAngle, (float)measuredAngle);
                            }
                        }
                        else
                        {
                            measuredAngle = 0;
                        }

                        // Covers both the two-point state and a zero sweep, so at least the first
                        // arm is always visible.
                        if (measuredAngle == 0)
                        {
                            graph.DrawLine(mainPen, scrPoints[0], scrPoints[1]);
                            graph.DrawLine(backPen, scrPoints[0], scrPoints[1]);
                        }
                    }

                    break;
            }

            // measure distance or area using areameter
            Areameter areameter = new Areameter();
            // Angles need no ground calculation. For distance and area, every stored point,
            // including the one on the cursor, is fed in, so the value updates while the mouse
            // moves.
            if (this.measurementType != MeasurementTypeEnum.Angle)
            {
                double coeff = MainForm.coordSystem.GetDefaultUnitsPerUnit();

                bool isLatLon = MainForm.coordSystem.IsLatLon();
                foreach (MapPoint point in this.measurementPoints)
                {
                    // Coordinates are scaled by the coordinate system's default-units factor and
                    // passed y first, then x, together with its lat/lon flag.
                    areameter.Step(point.y * coeff, point.x * coeff, isLatLon);
                }
            }

            // draw measured value
            string text = string.Empty;
            DistanceConverter converter = new DistanceConverter();
            switch (this.measurementType)
            {
                case MeasurementTypeEnum.Distance:
                    text = string.Format("{0} {1}", converter.ConvertToString(MMO.Map.MetersToShortDistUnits(areameter.GetLength())), MMO.Map.GetShortDistUnitName());
                    break;
                case MeasurementTypeEnum.Area:
                    // The perimeter comes first, then the area. The area goes through Math.Abs, so
                    // the label is non-negative whatever sign GetArea returns.
                    text = string.Format("{0} {1} - {2} {3}", converter.ConvertToString(MMO.Map.MetersToShortDistUnits(areameter.GetPerimeter())), MMO.Map.GetShortDistUnitName(), converter.ConvertToString(MMO.Map.SqMetersToAreaUnits(Math.Abs(areameter.GetArea()))), MMO.Map.GetAreaUnitName());
                    break;
                case MeasurementTypeEnum.Angle:
                    // The angle is the screen-space value computed above, with one decimal place.
                    text = string.Format("{0:0.0}°", measuredAngle);
                    break;
            }

            Font font = new Font("Arial", 12);
            Point point2 = new Point(0, 0);
            // The label anchor is the integer average of all screen points, raised 5 pixels. For
            // example, (0,0) and (100,40) give (50,15).
            foreach (Point scrPoint in scrPoints)
            {
                point2.Offset(scrPoint);
            }

            point2.X = point2.X / scrPoints.Length;
            point2.Y = (point2.Y / scrPoints.Length) - 5;

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Far;

            SizeF sz = graph.MeasureString(text, font);
            // The box is built from the measured text size so that its bottom center sits on the
            // anchor, matching the centered, bottom-aligned StringFormat. It is then widened by
            // one pixel on each side.
            Rectangle rect = new Rectangle(point2.X - (int)Math.Round(sz.Width / 2), point2.Y - (int)Math.Round(sz.Height), (int)Math.Round(sz.Width), (int)Math.Round(sz.Height));
            rect.Inflate(1, 1);
            graph.FillRectangle(Brushes.White, rect);
            graph.DrawRectangle(Pens.Black, rect);
            graph.DrawString(text, font, Brushes.Black, point2, format);
            mainPen.Dispose();
            fillBrush.Dispose();
            font.Dispose();
            format.Dispose();
        }

        #endregion

        /// <summary>
        /// Handles the mouse down event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void MapView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Windows gives the map view the focus on a press, so that the wheel reaches it;
            // Mono does not.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                this.Focus();

            // cancel measurment on right click
            if (this.IsMeasurementActive() && e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                this.CancelMeasurement();
            }

            // Every press hit-tests the features and updates the main form's selection, even in
            // measurement mode or when a pan follows. A miss passes the null layer through.
            int index = -1;
            VectorLayer layer = MainForm.map.HitTest(e.Location, ref index);
            Program.theMainForm.SelectFeature(layer, index);
            this.Refresh();

            // start panning
            if (!this.IsMeasurementActive())
            {
                // In measurement mode the target cursor is left in place.
                this.Cursor = grabbingCursor;
            }

            // mouseDown is set in every mode, so dragging during a measurement pans the map and
            // its release is not taken as a measurement click.
            this.mouseDown = true;
            this.lastMovePoint = e.Location;
            MapLayer.ScreenToLayer(this.lastMovePoint, ref this.startPanPoint);
            // panning stays false until the cursor leaves the press point, so a press and release
            // in place counts as a click.
            this.panning = false;
        }

        /// <summary>
        /// Handles the mouse move event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void MapView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // handle panning
            if (this.mouseDown && e.Location != this.lastMovePoint)
            {
                // This branch comes before the measurement branch, so dragging pans even while a
                // measuring tool is active.
                this.panning = true;

                this.Cursor = grabbingCursor;

                MapLayer.ScreenToLayer(e.Location, ref this.endPanPoint);
                // Each move adds the map distance from the press point to the cursor to the
                // offsets, which DrawMap subtracts from centerPoint.
                this.dxPan += this.endPanPoint.x - this.startPanPoint.x;
                this.dyPan += this.endPanPoint.y - this.startPanPoint.y;
                this.Refresh();
            }
            else if (this.IsMeasurementActive())
            {
                // in measurement mode, change cursor to target and move last measurement point
                this.Cursor = targetCursor;
                if (this.IsMeasuring())
                {
                    // No pan is in progress here; endPanPoint only serves as a conversion target.
                    MapLayer.ScreenToLayer(e.Location, ref this.endPanPoint);
                    this.MoveMeasurement(this.endPanPoint);
                }
            }
            else
            {
                // change appearance if hovering over vector feature
                int index = -1;
                // With no button held and no measuring tool, the hit test runs on every move to
                // show Hand over a feature and grab elsewhere.
                if (MainForm.map.HitTest(e.Location, ref index) != null)
                {
                    this.Cursor = Cursors.Hand;
                }
                else
                {
                    this.Cursor = grabCursor;
                }
            }
        }

        /// <summary>
        /// Handles the mouse up event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void MapView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.mouseDown = false;
            // A release after a drag applies the last pan step and restores the grab cursor, and
            // it never places a measurement point.
            if (this.panning)
            {
                MapLayer.ScreenToLayer(e.Location, ref this.endPanPoint);
                this.dxPan += this.endPanPoint.x - this.startPanPoint.x;
                this.dyPan += this.endPanPoint.y - this.startPanPoint.y;
                this.panning = false;

                this.Cursor = grabCursor;
                this.Refresh();
            }
            else if (this.IsMeasurementActive())
            {
                this.Cursor = targetCursor;
                MapData.MapPoint point = new MapData.MapPoint();
                MapLayer.ScreenToLayer(e.Location, ref point);
                if (this.IsMeasuring())
                {
                    this.StepMeasurement(point);
                }
                else if (!this.IsMeasurementDone())
                {
                    // Once the state is Done, releases do nothing until ActivateMeasurement resets
                    // it to NotStarted.
                    this.StartMeasurement(point);
                }
            }
        }

        /// <summary>
        /// Handles the resize event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void MapView_Resize(object sender, System.EventArgs e)
        {
            // The map is drawn to fit ClientRectangle, so a resize needs a full repaint.
            this.Refresh();
        }

        /// <summary>
        /// Handles the paint event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.PaintEventArgs"/> instance containing the event data.</param>
        private void MapView_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Graphics graph = e.Graphics;
            Brush whiteBrush = new SolidBrush(Color.White);
            graph.FillRectangle(whiteBrush, this.ClientRectangle);
            whiteBrush.Dispose();

            // DrawMap reads the selection from Program.theMainForm, so while that is null only the
            // white background is painted.
            if (Program.theMainForm != null)
            {
                this.DrawMap(graph);
            }
        }

        /// <summary>
        /// Draws the map on the view.
        /// </summary>
        private void DrawMap(Graphics graph)
        {
            // For example, center (1000, 2000) with dxPan 30 and dyPan -10 draws the view around
            // (970, 2010).
            double x = this.centerPoint.x - this.dxPan;
            double y = this.centerPoint.y - this.dyPan;
            MainForm.map.Draw(graph, this.ClientRectangle, scales[this.scaleIndex], x, y);

            // determine if any reference locations exist, so we know to draw them
            bool refsExist = false;
            // Reference stations are drawn only if some visible vector layer with features has one
            // of the three vector layer names from the resources. The loop stops at the first
            // match.
            for (int i = 0; i < MainForm.map.GetLayerCount(); i++)
            {
                MapData.MapLayer layer = MainForm.map.GetLayer(i);
                if (layer.isVisible && 
                    layer is VectorLayer &&
                    (layer as VectorLayer).GetStorage().GetFeatureCount() > 0)
                {
                    if (layer.GetName() == Properties.Resources.Vectors ||
                        layer.GetName() == Properties.Resources.GoodVectors ||
                        layer.GetName() == Properties.Resources.BadVectors)
                    {
                        refsExist = true;
                        break;
                    }
                }
            }

            if (refsExist)
            {
                // draw reference stations
                foreach (MMO.RawDataFile rawDataFile in MainForm.rawDataFiles)
                {
                    if (rawDataFile.FileType == RawDataFile.DataType.Reference)
                    {
                        double locX = 0;
                        double locY = 0;
                        double locH = 0;
                        // Only Reference files are marked, and a station whose WgsToLocal
                        // conversion fails is skipped.
                        if (MainForm.coordSystem.WgsToLocal(rawDataFile.X, rawDataFile.Y, rawDataFile.Z, ref locX, ref locY, ref locH))
                        {
                            MapData.MapPoint referencePt = new MapData.MapPoint(locX, locY);

                            Point p = new Point();
                            MapData.MapLayer.LayerToScreen(referencePt, ref p);
                            // Shifting by half the icon size centers the image on the station
                            // instead of hanging it from its top-left corner.
                            p.Offset(-Properties.Resources.Reference.Width / 2, -Properties.Resources.Reference.Height / 2);

                            graph.DrawImage(Properties.Resources.Reference, p);
                        }
                    }
                }
            }

            // draw selection
            if (Program.theMainForm.selectedFeature.IsValid)
            {
                // The selected feature's own layer draws its highlight. For features with more
                // than one point, the current point also gets a 15-by-15 orange square, which
                // starts 7 pixels up and to the left so it is centered.
                Program.theMainForm.selectedFeature.layer.DrawSelection(graph, Program.theMainForm.selectedFeature.index);

                if (Program.theMainForm.selectedFeature.PointCount > 1)
                {
                    double pointX = 0, pointY = 0, pointZ = 0;
                    if (Program.theMainForm.selectedFeature.GetCurrentPoint(ref pointX, ref pointY, ref pointZ))
                    {
                        MapPoint featurePt = new MapPoint(pointX, pointY);
                        Point p = new Point();
                        MapData.MapLayer.LayerToScreen(featurePt, ref p);

                        int penSize = 2;
                        Color penColor = Color.FromArgb(255, 128, 0);
                        using (Pen pen = new Pen(penColor, penSize))
                            graph.DrawRectangle(pen, p.X - 7, p.Y - 7, 15, 15);
                    }
                }
            }

            // The scale bar and then the measurement are drawn last, so they sit above the map and
            // the selection.
            this.DrawScaleBar(graph);

            if (this.IsMeasurementActive())
            {
                this.DrawMeasurement(graph);
            }
        }

        private void DrawScaleBar(Graphics graph)
        {
            // 1 / scale is the ground distance per unit of screen distance. For example, scale
            // 2e-3 gives 500, so 0.02 m of screen spans 10 ground units.
            double realDst = 1 / scales[scaleIndex];
            // If truncation gives a value divisible by neither 2 nor 5 (and not 1), 0.5 is added
            // before the next truncation. Example: 499.9999 truncates to 499, with remainders 1
            // and 4, becomes 500.4999, and (int) then gives 500.
            int remainder2 = (int)realDst % 2;
            int remainder5 = (int)realDst % 5;
            if ((remainder2 != 0) && (remainder5 != 0) && (realDst != 1))
            {
                realDst += 0.5;
            }

            // The bar starts at the 0.02 m maximum screen length. numberVal is the truncated
            // ground distance it covers, which ScaleBar turns into a round value and a unit.
            double length = 0.02;
            double numberVal = length * (int)realDst;

            ScaleBar scaleBarCalc = new ScaleBar();

            string str;
            // Calculate rewrites numberVal to the value shown in the chosen unit and length to the
            // adjusted bar length in screen metres, and returns the unit name.
            scaleBarCalc.Calculate(ref numberVal, ref length, out str);

            // calculate number of pixels per meter
            Rectangle imageExtent = this.ClientRectangle;

            // The resolution in dots per inch (0.0254 m) gives metres per pixel, as in
            // MapLayer.SetTransformParam. For example, 96 dpi gives about 0.000265, which makes a
            // 0.02 m bar about 75 px.
            double pixelWidth = 0.0254 / graph.DpiX;
            int barLength = (int)(length / pixelWidth);
            // The four points form a bracket in the lower-left corner: two 5-pixel end ticks
            // joined along a base 5 pixels above the bottom edge. The label is centered over it
            // and sits on the tick tops.
            Point[] p = new Point[4];
            p[0].X = imageExtent.Left + 5;
            p[0].Y = imageExtent.Bottom - 10;
            p[1].X = p[0].X;
            p[1].Y = imageExtent.Bottom - 5;
            p[2].X = p[0].X + barLength;
            p[2].Y = p[1].Y;
            p[3].X = p[2].X;
            p[3].Y = p[0].Y;
            graph.DrawLines(Pens.Black, p);

            string text = string.Format("{0} {1}", numberVal, str);
            Font font = new Font("Arial", 12);
            SolidBrush brush = new SolidBrush(Color.Black);
            Point pp = new Point((p[0].X + p[3].X) / 2, p[0].Y);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Far;
            graph.DrawString(text, font, brush, pp, format);
            font.Dispose();
            brush.Dispose();
            format.Dispose();
        }

        /// <summary>
        /// Class for scale bar calculations.
        /// </summary>
        private class ScaleBar
        {
            /// <summary>
            /// Convertion matrix.
            /// </summary>
            private ConvMatrix[] conv = new ConvMatrix[2];

            /// <summary>
            /// Scale bar minimal length on screen, in meters.
            /// </summary>
            private const double minLength = 0.0125;

            /// <summary>
            /// Scale bar maximal length on screen, in meters.
            /// </summary>
            private const double maxLength = 0.02;
            /// <summary>
            /// Tolerance for accepting a value as whole or as ending in .5.
            /// </summary>
            private const double maxError = 1e-6;
            /// <summary>
            /// Short-unit values above this are shown in the long unit instead.
            /// </summary>
            private const double maxValue = 999.9999;

            /// <summary>
            /// Index 0 holds the short unit and index 1 the long one, each as metres per unit plus
            /// a display name. Calculate tries them from the highest index down, so the long unit
            /// is used whenever it gives an acceptable value.
            /// </summary>
            public ScaleBar()
            {
                this.conv[0].first = MMO.Map.ShortDistUnitsToMeters(1);
                this.conv[0].second = MMO.Map.GetShortDistUnitName();
                this.conv[1].first = MMO.Map.LongDistUnitsToMeters(1);
                this.conv[1].second = MMO.Map.GetLongDistUnitName();
            }

            /// <summary>
            /// Keeps the first unit, long before short, whose value is at least 1 and whole or
            /// half. Example, assuming a 1 m short unit and a 1000 m long unit: a 10 m input gives
            /// 0.01 long units, which is rejected, then 10 short units, which is whole, so the
            /// result is 10 with the short unit name and the length unchanged.
            /// </summary>
            public void Calculate(ref double realDst, ref double length, out string str)
            {
                int convIndex = 0;
                double localDist = 0;
                double rescale = 0;

                for (convIndex = this.conv.Length - 1; convIndex >= 0; convIndex--)
                {
                    this.CalculateParam(length, convIndex, ref rescale, realDst, ref localDist);

                    if (localDist >= 1)
                    {
                        // Reaching the short unit with an oversized value means the long unit was
                        // already rejected. The long unit is recomputed and used anyway, rather
                        // than showing a value above maxValue.
                        if ((localDist > maxValue) && (convIndex == 0))
                        {
                            ++convIndex;
                            this.CalculateParam(length, convIndex, ref rescale, realDst, ref localDist);
                            break;
                        }
                        else
                        {
                            // it should be an integer or 0.5
                            double error = localDist - Math.Floor(localDist);
                            // error is the fractional part: 12.0000004 and 12.4999995 pass, 12.3
                            // does not.
                            if ((error < maxError) || ((error > 0.5 - maxError) && (error < (0.5 + maxError))))
                            {
                                break;
                            }
                        }
                    }
                }

                // -1 means the loop ended without a match, so the short unit is used with whatever
                // value it gives.
                if (convIndex < 0)
                {
                    convIndex = 0;
                    this.CalculateParam(length, convIndex, ref rescale, realDst, ref localDist);
                }
                else if (convIndex > this.conv.Length - 1)
                {
                    convIndex = this.conv.Length - 1;
                    this.CalculateParam(length, convIndex, ref rescale, realDst, ref localDist);
                }

                // The bar length is scaled by the same factor as the value, so the label and the
                // bar stay proportional.
                length = length * rescale;
                realDst = localDist;
                str = this.conv[convIndex].second;
            }

            /// <summary>
            /// Brings the bar into the 0.0125 to 0.02 m band by multiplying by 2.5 to grow or by
            /// 0.2 to shrink. Example: rescale 1.5 gives 0.03 m, too long; 0.3 gives 0.006 m, too
            /// short; one final step up gives 0.75 and 0.015 m.
            /// </summary>
            private void RescaleScissor(double length, ref double rescale)
            {
                double downMul = 0.2;
                double upMul = 2.5;

                while ((length * rescale) < minLength)
                {
                    rescale = rescale * upMul;
                }

                while ((length * rescale) > maxLength)
                {
                    rescale = rescale * downMul;
                }

                // in case if maxLength is less than 2.5 * minLength
                if ((length * rescale) < minLength)
                {
                    rescale = rescale * upMul;
                }
            }

            private void CalculateParam(double length, int convIndex, ref double rescale, double realDst, ref double localDist)
            {
                rescale = this.conv[convIndex].first;
                // Divides the unit factor by 10 until it is below 10, so 1000 becomes 1. Factors
                // already below 10 are kept as they are.
                while (rescale >= 10)
                {
                    rescale = rescale / 10;
                }

                this.RescaleScissor(length, ref rescale);
                // The ground span of the rescaled bar, expressed in this unit: realDst × rescale /
                // metres per unit.
                localDist = realDst * rescale / this.conv[convIndex].first;
            }

            /// <summary>
            /// Conversion factors matrix.
            /// </summary>
            private struct ConvMatrix
            {
                /// <summary>
                /// Conversion factor.
                /// </summary>
                public double first;

                /// <summary>
                /// The output string.
                /// </summary>
                public string second;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer's components, such as the image list, are disposed here;
            // base.Dispose takes care of the child controls.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the 57-image symbol list, keyed by file name, from the resources. It then lays
        /// the zoom buttons (in, fit, out) and the measurement buttons (distance, area, angle) in
        /// two table panels, wires every handler except the wheel, and turns on double buffering,
        /// which smooths the frequent full repaints.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapView));
            this.symbolList = new System.Windows.Forms.ImageList(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.zoomOutButton = new DevComponents.DotNetBar.ButtonX();
            this.zoomToFitButton = new DevComponents.DotNetBar.ButtonX();
            this.zoomInButton = new DevComponents.DotNetBar.ButtonX();
            this.distanceButton = new DevComponents.DotNetBar.ButtonX();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.areaButton = new DevComponents.DotNetBar.ButtonX();
            this.angleButton = new DevComponents.DotNetBar.ButtonX();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // symbolList
            // 
            this.symbolList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("symbolList.ImageStream")));
            this.symbolList.TransparentColor = System.Drawing.Color.Transparent;
            this.symbolList.Images.SetKeyName(0, "01 Diamond 1.gif");
            this.symbolList.Images.SetKeyName(1, "02 Square 1.gif");
            this.symbolList.Images.SetKeyName(2, "03 Circle 1.gif");
            this.symbolList.Images.SetKeyName(3, "04 Square 2.gif");
            this.symbolList.Images.SetKeyName(4, "05 Circle 2.gif");
            this.symbolList.Images.SetKeyName(5, "06 Triangle 1.gif");
            this.symbolList.Images.SetKeyName(6, "07 Diamond 2.gif");
            this.symbolList.Images.SetKeyName(7, "08 Square 3.gif");
            this.symbolList.Images.SetKeyName(8, "09 Square 4.gif");
            this.symbolList.Images.SetKeyName(9, "10 Triangle 2.gif");
            this.symbolList.Images.SetKeyName(10, "11 Diamond 3.gif");
            this.symbolList.Images.SetKeyName(11, "12 Diamond 4.gif");
            this.symbolList.Images.SetKeyName(12, "13 Square 5.gif");
            this.symbolList.Images.SetKeyName(13, "14 Circle 3.gif");
            this.symbolList.Images.SetKeyName(14, "15 Cross 1.gif");
            this.symbolList.Images.SetKeyName(15, "16 Cross 2.gif");
            this.symbolList.Images.SetKeyName(16, "17 Cross 3.gif");
            this.symbolList.Images.SetKeyName(17, "18 Triangle 3.gif");
            this.symbolList.Images.SetKeyName(18, "19 Half-circle.gif");
            this.symbolList.Images.SetKeyName(19, "20 Flag 1.gif");
            this.symbolList.Images.SetKeyName(20, "21 Flag 2.gif");
            this.symbolList.Images.SetKeyName(21, "22 Flag 3.gif");
            this.symbolList.Images.SetKeyName(22, "23 Board 1.gif");
            this.symbolList.Images.SetKeyName(23, "24 Board 2.gif");
            this.symbolList.Images.SetKeyName(24, "25 Board 3.gif");
            this.symbolList.Images.SetKeyName(25, "26 Cross 4.gif");
            this.symbolList.Images.SetKeyName(26, "27 Cross 5.gif");
            this.symbolList.Images.SetKeyName(27, "28 Cross 6.gif");
            this.symbolList.Images.SetKeyName(28, "29 Pole 1.gif");
            this.symbolList.Images.SetKeyName(29, "30 Pole 2.gif");
            this.symbolList.Images.SetKeyName(30, "31 Pole 3.gif");
            this.symbolList.Images.SetKeyName(31, "32 Pole 4.gif");
            this.symbolList.Images.SetKeyName(32, "33 Pole 5.gif");
            this.symbolList.Images.SetKeyName(33, "34 Hydrant 1.gif");
            this.symbolList.Images.SetKeyName(34, "35 Hydrant 2.gif");
            this.symbolList.Images.SetKeyName(35, "36 House.gif");
            this.symbolList.Images.SetKeyName(36, "37 Lamp 1.gif");
            this.symbolList.Images.SetKeyName(37, "38 Lamp 2.gif");
            this.symbolList.Images.SetKeyName(38, "39 Lamp 3.gif");
            this.symbolList.Images.SetKeyName(39, "40 Lamp 4.gif");
            this.symbolList.Images.SetKeyName(40, "41 Lamp 5.png");
            this.symbolList.Images.SetKeyName(41, "42 Tap.gif");
            this.symbolList.Images.SetKeyName(42, "43 Lights 1.gif");
            this.symbolList.Images.SetKeyName(43, "44 Lights 2.gif");
            this.symbolList.Images.SetKeyName(44, "45 Bush 1.gif");
            this.symbolList.Images.SetKeyName(45, "46 Bush 2.gif");
            this.symbolList.Images.SetKeyName(46, "47 Bush 3.gif");
            this.symbolList.Images.SetKeyName(47, "48 Print.gif");
            this.symbolList.Images.SetKeyName(48, "49 Tree 1.gif");
            this.symbolList.Images.SetKeyName(49, "50 Tree 2.gif");
            this.symbolList.Images.SetKeyName(50, "51 Tree 3.gif");
            this.symbolList.Images.SetKeyName(51, "52 Tree 4.gif");
            this.symbolList.Images.SetKeyName(52, "53 Manhole 1.gif");
            this.symbolList.Images.SetKeyName(53, "54 Manhole 2.gif");
            this.symbolList.Images.SetKeyName(54, "55 Manhole 3.gif");
            this.symbolList.Images.SetKeyName(55, "56 Pin.gif");
            this.symbolList.Images.SetKeyName(56, "57 Road.gif");
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.Controls.Add(this.zoomOutButton, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.zoomToFitButton, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.zoomInButton, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // zoomOutButton
            // 
            this.zoomOutButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.zoomOutButton.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.zoomOutButton.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.zoomOutButton.Image = ((System.Drawing.Image)(resources.GetObject("zoomOutButton.Image")));
            resources.ApplyResources(this.zoomOutButton, "zoomOutButton");
            this.zoomOutButton.Name = "zoomOutButton";
            this.zoomOutButton.Click += new System.EventHandler(this.ZoomOutButton_Click);
            // 
            // zoomToFitButton
            // 
            this.zoomToFitButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.zoomToFitButton.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.zoomToFitButton.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.zoomToFitButton.Image = ((System.Drawing.Image)(resources.GetObject("zoomToFitButton.Image")));
            resources.ApplyResources(this.zoomToFitButton, "zoomToFitButton");
            this.zoomToFitButton.Name = "zoomToFitButton";
            this.zoomToFitButton.Click += new System.EventHandler(this.ZoomToFitButton_Click);
            // 
            // zoomInButton
            // 
            this.zoomInButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.zoomInButton.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.zoomInButton.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.zoomInButton.Image = ((System.Drawing.Image)(resources.GetObject("zoomInButton.Image")));
            resources.ApplyResources(this.zoomInButton, "zoomInButton");
            this.zoomInButton.Name = "zoomInButton";
            this.zoomInButton.Click += new System.EventHandler(this.ZoomInButton_Click);
            // 
            // distanceButton
            // 
            this.distanceButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.distanceButton, "distanceButton");
            this.distanceButton.AutoCheckOnClick = true;
            this.distanceButton.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.distanceButton.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.distanceButton.Image = ((System.Drawing.Image)(resources.GetObject("distanceButton.Image")));
            this.distanceButton.Name = "distanceButton";
            this.distanceButton.Click += new System.EventHandler(this.DistanceButton_Click);
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel5.Controls.Add(this.distanceButton, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.areaButton, 0, 1);
            this.tableLayoutPanel5.Controls.Add(this.angleButton, 0, 2);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // areaButton
            // 
            this.areaButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.areaButton, "areaButton");
            this.areaButton.AutoCheckOnClick = true;
            this.areaButton.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.areaButton.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.areaButton.Image = ((System.Drawing.Image)(resources.GetObject("areaButton.Image")));
            this.areaButton.Name = "areaButton";
            this.areaButton.TabStop = false;
            this.areaButton.Click += new System.EventHandler(this.AreaButton_Click);
            // 
            // angleButton
            // 
            this.angleButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.angleButton, "angleButton");
            this.angleButton.AutoCheckOnClick = true;
            this.angleButton.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.angleButton.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.angleButton.Image = ((System.Drawing.Image)(resources.GetObject("angleButton.Image")));
            this.angleButton.Name = "angleButton";
            this.angleButton.TabStop = false;
            this.angleButton.Click += new System.EventHandler(this.AngleButton_Click);
            // 
            // MapView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel5);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DoubleBuffered = true;
            this.Name = "MapView";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MapView_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MapView_MouseMove);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.MapView_MouseDoubleClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MapView_MouseDown);
            this.Resize += new System.EventHandler(this.MapView_Resize);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MapView_MouseUp);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
