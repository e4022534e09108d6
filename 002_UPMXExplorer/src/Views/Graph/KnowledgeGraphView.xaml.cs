/*
 * Lays out a document's knowledge objects as a grid of boxes on a canvas, grouped under section
 * titles, joins related objects with labelled lines, and reports which box the user clicks.
 * DrawGraph runs on load and on every later resize, rebuilding everything from scratch. Placement
 * threads x, y and column by ref through StartSection, MoveToNextPosition and FinishSection.
 * AddNode records each box centre in a shared map that DrawRelationships and UpdateCanvasSize read
 * afterwards, so those two must run after all nodes are placed. A click restyles the boxes and
 * raises NodeSelected with the id kept in the box's Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PME.Core.Base;
using PME.Models;
using PME.Storage.FileModels;

namespace UPMX.Explorer.Views.Graph;

public partial class KnowledgeGraphView : UserControl
{
    private readonly UpmxDocument _document;

    private const double NodeWidth = 180;
    private const double NodeHeight = 80;

    private const double HorizontalSpacing = 220;
    private const double VerticalSpacing = 120;

    private const double GraphMargin = 50;

    private const double SectionLabelHeight = 30;
    private const double SectionSpacing = 10;

    /// <summary>
    /// Box centres keyed by object id, refilled on every draw; a repeated id overwrites the earlier
    /// centre, so its lines attach to the box drawn last.
    /// </summary>
    private readonly Dictionary<Guid, Point> _nodePositions = new();

    public event Action<Guid>? NodeSelected;

    public KnowledgeGraphView(UpmxDocument document)
    {
        InitializeComponent();

        _document = document;

        Loaded += KnowledgeGraphView_Loaded;
        SizeChanged += KnowledgeGraphView_SizeChanged;
    }

    private void KnowledgeGraphView_Loaded(object sender, RoutedEventArgs e)
    {
        DrawGraph(_document);
    }

    private void KnowledgeGraphView_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Size changes can arrive before the view is loaded; the Loaded handler does the first
        // draw.
        if (!IsLoaded)
            return;

        DrawGraph(_document);
    }

    private void DrawGraph(UpmxDocument document)
    {
        // Both must be cleared because each redraw rebuilds every element; otherwise every resize
        // would stack another copy of the graph.
        GraphCanvas.Children.Clear();
        _nodePositions.Clear();

        var availableWidth = GraphScrollViewer.ActualWidth;

        // The scroll viewer reports zero width until it has been measured, so 700 stands in for a
        // first layout.
        if (availableWidth <= 0)
            availableWidth = 700;

        // Reserves 100 px and never drops below one column step, e.g. width 700 gives 600 usable
        // and (int)(600 / 220) = 2 columns, while width 150 gives 220 usable and 1 column.
        var usableWidth = Math.Max(availableWidth - 100, HorizontalSpacing);

        var columns = Math.Max(1, (int)(usableWidth / HorizontalSpacing));

        double x = GraphMargin;
        double y = GraphMargin;
        int column = 0;

        if (document.Characters.Count > 0)
        {
            StartSection("Characters", ref x, ref y, ref column);

            foreach (var character in document.Characters)
            {
                AddNode(character, $"👤 {character.Name}", x, y);
                MoveToNextPosition(ref x, ref y, ref column, columns);
            }

            FinishSection(ref x, ref y, ref column);
        }

        if (document.Stories.Count > 0)
        {
            StartSection("Stories", ref x, ref y, ref column);

            foreach (var story in document.Stories)
            {
                AddNode(story, $"📖 {story.Name}", x, y);
                MoveToNextPosition(ref x, ref y, ref column, columns);
            }

            FinishSection(ref x, ref y, ref column);
        }

        if (document.Pages.Count > 0)
        {
            StartSection("Pages", ref x, ref y, ref column);

            foreach (var page in document.Pages)
            {
                AddNode(page, $"📄 Page {page.PageNumber}", x, y);
                MoveToNextPosition(ref x, ref y, ref column, columns);
            }

            FinishSection(ref x, ref y, ref column);
        }

        if (document.Assets.Count > 0)
        {
            StartSection("Assets", ref x, ref y, ref column);

            foreach (var asset in document.Assets)
            {
                AddNode(asset, $"🖼 {asset.Name}", x, y);
                MoveToNextPosition(ref x, ref y, ref column, columns);
            }

            FinishSection(ref x, ref y, ref column);
        }

        if (document.Tasks.Count > 0)
        {
            StartSection("Tasks", ref x, ref y, ref column);

            foreach (var task in document.Tasks)
            {
                AddNode(task, $"☑ {task.Name}", x, y);
                MoveToNextPosition(ref x, ref y, ref column, columns);
            }

            FinishSection(ref x, ref y, ref column);
        }

        if (document.Decisions.Count > 0)
        {
            StartSection("Decisions", ref x, ref y, ref column);

            foreach (var decision in document.Decisions)
            {
                AddNode(decision, $"⚖ {decision.Name}", x, y);
                MoveToNextPosition(ref x, ref y, ref column, columns);
            }

            FinishSection(ref x, ref y, ref column);
        }

        // Items with a blank Type go under "Knowledge", others under their trimmed Type; grouping
        // is case-sensitive, so "Lore" and "lore" become separate sections, and all of them follow
        // the fixed sections.
        var genericGroups =
            document.KnowledgeItems
                .GroupBy(item =>
                    string.IsNullOrWhiteSpace(item.Type)
                        ? "Knowledge"
                        : item.Type.Trim())
                .OrderBy(group => group.Key);

        foreach (var group in genericGroups)
        {
            StartSection(group.Key, ref x, ref y, ref column);

            foreach (var item in group)
            {
                AddNode(item, $"{item.Icon} {item.Name}", x, y);
                MoveToNextPosition(ref x, ref y, ref column, columns);
            }

            FinishSection(ref x, ref y, ref column);
        }

        // Lines need the centres recorded by AddNode, and the canvas size depends on them too.
        DrawRelationships(document);
        UpdateCanvasSize();
    }

    /// <summary>
    /// Starts a new row at the left margin, draws the title at the current y and moves y 30 px down
    /// so the first row of boxes sits under it.
    /// </summary>
    private void StartSection(
        string title,
        ref double x,
        ref double y,
        ref int column)
    {
        x = GraphMargin;
        column = 0;

        AddSectionLabel(title, x, y);

        y += SectionLabelHeight;
    }

    /// <summary>
    /// When column is nonzero the last row was only partly filled and MoveToNextPosition never
    /// advanced y past it; e.g. 3 items in 2 columns end with column 1, so 120 is added before the
    /// 10 px gap, whereas 4 items already wrapped y.
    /// </summary>
    private void FinishSection(
        ref double x,
        ref double y,
        ref int column)
    {
        if (column != 0)
        {
            y += VerticalSpacing;
        }

        y += SectionSpacing;

        x = GraphMargin;
        column = 0;
    }

    private void AddSectionLabel(string text, double x, double y)
    {
        var label = new TextBlock
        {
            Text = text,
            FontSize = 16,
            FontWeight = FontWeights.Bold
        };

        Canvas.SetLeft(label, x);
        Canvas.SetTop(label, y);

        Panel.SetZIndex(label, 3);

        GraphCanvas.Children.Add(label);
    }

    private void AddNode(
        KnowledgeObject obj,
        string text,
        double x,
        double y)
    {
        // Tag carries the object id that the click handler reads back as a Guid.
        var border =
            new Border
            {
                Width = NodeWidth,
                Height = NodeHeight,

                Background = Brushes.White,

                BorderBrush = Brushes.DarkSlateGray,
                BorderThickness = new Thickness(2),

                CornerRadius = new CornerRadius(10),

                Tag = obj.Id
            };

        var textBlock =
            new TextBlock
            {
                Text = text,

                FontSize = 18,
                FontWeight = FontWeights.Bold,

                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,

                TextWrapping = TextWrapping.Wrap,
                TextAlignment = TextAlignment.Center
            };

        border.Child = textBlock;

        border.MouseLeftButtonUp += Node_MouseLeftButtonUp;

        Canvas.SetLeft(border, x);
        Canvas.SetTop(border, y);

        Panel.SetZIndex(border, 2);

        GraphCanvas.Children.Add(border);

        // The centre, not the top-left corner, is stored so lines and the canvas size can be
        // derived from it.
        _nodePositions[obj.Id] =
            new Point(x + NodeWidth / 2, y + NodeHeight / 2);
    }

    private void MoveToNextPosition(
        ref double x,
        ref double y,
        ref int column,
        int columns)
    {
        // Wraps once column reaches columns; e.g. with 2 columns the first box is at x 50, the
        // next at 270, then x returns to 50 and y grows by 120.
        column++;

        if (column >= columns)
        {
            column = 0;
            x = GraphMargin;
            y += VerticalSpacing;
        }
        else
        {
            x += HorizontalSpacing;
        }
    }

    private void DrawRelationships(UpmxDocument document)
    {
        foreach (var rel in document.Relationships)
        {
            // A relationship is skipped silently when either end has no box in this draw.
            if (
                _nodePositions.TryGetValue(rel.SourceId, out var start) &&
                _nodePositions.TryGetValue(rel.TargetId, out var end))
            {
                // Both ends are clipped to the box borders, and the label is centred on the
                // clipped segment rather than between the centres.
                var startPoint = GetEdgePoint(start, end);
                var endPoint = GetEdgePoint(end, start);

                var line =
                    new Line
                    {
                        X1 = startPoint.X,
                        Y1 = startPoint.Y,
                        X2 = endPoint.X,
                        Y2 = endPoint.Y,

                        Stroke = Brushes.Gray,
                        StrokeThickness = 2,

                        Tag = rel
                    };

                Panel.SetZIndex(line, 0);

                GraphCanvas.Children.Add(line);

                var label =
                    new TextBlock
                    {
                        Text = rel.Type.ToString(),

                        FontSize = 12,
                        FontWeight = FontWeights.Bold,

                        Background = Brushes.White,
                        Padding = new Thickness(4, 2, 4, 2)
                    };

                var midX = (startPoint.X + endPoint.X) / 2;
                var midY = (startPoint.Y + endPoint.Y) / 2;

                // Measuring with unlimited space gives the label's natural size before it is laid
                // out, so it can be centred on the midpoint.
                label.Measure(new Size(
                    double.PositiveInfinity,
                    double.PositiveInfinity));

                var labelWidth = label.DesiredSize.Width;
                var labelHeight = label.DesiredSize.Height;

                Canvas.SetLeft(label, midX - labelWidth / 2);
                Canvas.SetTop(label, midY - labelHeight / 2);

                Panel.SetZIndex(label, 1);

                GraphCanvas.Children.Add(label);
            }
        }
    }

    /// <summary>
    /// Finds where the ray from a box centre toward target leaves the box: the smaller of the two
    /// scale factors picks whichever side is hit first.
    /// </summary>
    private Point GetEdgePoint(Point center, Point target)
    {
        var dx = target.X - center.X;
        var dy = target.Y - center.Y;

        // Coincident centres have no direction, so the centre itself is returned.
        if (dx == 0 && dy == 0)
            return center;

        var halfWidth = NodeWidth / 2;
        var halfHeight = NodeHeight / 2;

        var scaleX = halfWidth / Math.Abs(dx);
        // With dy zero this division gives positive infinity, so Min picks scaleX; e.g. centre
        // (140,90) to (360,90) gives 90/220 and the point (230,90) on the right edge.
        var scaleY = halfHeight / Math.Abs(dy);

        var scale = Math.Min(scaleX, scaleY);

        return new Point(
            center.X + dx * scale,
            center.Y + dy * scale);
    }

    /// <summary>
    /// A Canvas takes no size from its children, so width and height are set from the furthest box
    /// edges plus the margin, but never below the viewport; with no boxes it just fills the
    /// viewport.
    /// </summary>
    private void UpdateCanvasSize()
    {
        double maxX = 0;
        double maxY = 0;

        foreach (var point in _nodePositions.Values)
        {
            maxX = Math.Max(maxX, point.X + NodeWidth / 2);
            maxY = Math.Max(maxY, point.Y + NodeHeight / 2);
        }

        var minWidth = Math.Max(
            maxX + GraphMargin,
            GraphScrollViewer.ActualWidth);

        var minHeight = Math.Max(
            maxY + GraphMargin,
            GraphScrollViewer.ActualHeight);

        GraphCanvas.Width = minWidth;
        GraphCanvas.Height = minHeight;
    }

    private void Node_MouseLeftButtonUp(
        object sender,
        System.Windows.Input.MouseButtonEventArgs e)
    {
        if (sender is not Border border)
            return;

        // A Tag that is not a boxed Guid yields null here and the click is ignored.
        var id = border.Tag as Guid?;

        if (id is null)
            return;

        // Boxes are the only Border children on the canvas, so this resets every node before
        // highlighting the clicked one; a redraw rebuilds the boxes and drops the highlight.
        foreach (var child in GraphCanvas.Children)
        {
            if (child is Border b)
            {
                b.BorderBrush = Brushes.DarkSlateGray;
                b.BorderThickness = new Thickness(2);
            }
        }

        border.BorderBrush = Brushes.DodgerBlue;
        border.BorderThickness = new Thickness(4);

        NodeSelected?.Invoke(id.Value);
    }
}
