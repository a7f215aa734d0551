/*
 * Draws a waveform for a proportion of an array of sample aggregates, using the application's
 * default wave color for the shaded core and a lighter shade for the tips. Setting
 * ViewProportionRange or ChannelData stores the value and marks the view for redisplay on the main
 * thread. DrawRect maps the proportion range onto aggregate indexes and picks a drawing style from
 * how many aggregates fall on each pixel. When there are at least as many aggregates as pixels,
 * each pixel column gets one rectangle that summarizes its aggregates; otherwise AggregateDrawing
 * lays out rounded vertical bars.
 */
using System;
using AppKit;
using CoreGraphics;
using CoreText;
using Foundation;
using Playable.Application;
using Playable.Application.Audio;
using Playable.Application.Events;
using Playable.Common;
using Playable.Common.DependencyInjection;
using Playable.Mac.Drawing;
using Playable.Mac.Events;
using Playable.Audio;
using Playable.Audio.Visualization;

namespace Playable.Mac.Views.Waves
{
  [Register("WaveView")]
  public class WaveView : NSView
  {
    private IApplicationViewModel _applicationViewModel;
    private CGColor _waveColor;
    private CGColor _waveTipsColor;
    /// <summary>
    /// Fraction of each bar's height, measured from each end, that is drawn in the tip color, so
    /// the middle half gets the wave color.
    /// </summary>
    private const double _shadedLengthFactor = 0.25;

    /// <summary>
    /// Starts empty, so DrawRect draws nothing until data arrives.
    /// </summary>
    private SampleAggregate[] _sampleAggregates = new SampleAggregate[0];
    private DoubleRange _viewProportionRange = new DoubleRange(0, 1);

    public WaveView(IntPtr handle) : base(handle)
    {
      Initialize();
    }

    [Export("initWithCoder:")]
    public WaveView(NSCoder coder) : base(coder)
    {
      Initialize();
    }

    private void Initialize()
    {
      _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
      _applicationViewModel.DefaultWaveColorChanged += ApplicationViewModelOnDefaultWaveColorChanged;

      UpdateColors(_applicationViewModel.DefaultWaveColor);

      // Has the layer contents redrawn while the view is being resized.
      LayerContentsRedrawPolicy = NSViewLayerContentsRedrawPolicy.DuringViewResize;
    }

    private void ApplicationViewModelOnDefaultWaveColorChanged(object sender, EventArgs<Domain.Color> e)
    {
      UpdateColors(e.Value);
      // The event may arrive on any thread, and only the redisplay request is moved to the main
      // thread.
      InvokeOnMainThread(() => NeedsDisplay = true);
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      // Removing the handler stops the application view model from keeping this view alive.
      _applicationViewModel.DefaultWaveColorChanged -= ApplicationViewModelOnDefaultWaveColorChanged;
    }

    private void UpdateColors(Domain.Color color)
    {
      _waveColor = _applicationViewModel.DefaultWaveColor.ToCgColor();
      _waveTipsColor = _waveColor.Lighter();
    }

    public DoubleRange ViewProportionRange
    {
      set
      {
        if (_viewProportionRange.Equals(value))
          return;

        _viewProportionRange = value;
        
        Playable.macOS.Services.TaskRunner.Instance.InvokeOnMain(() => NeedsDisplay = true);
      }
    }

    public SampleAggregate[] ChannelData
    {
      set
      {
        // This is a reference comparison, so the same array instance with changed contents does
        // not trigger a redraw.
        if (_sampleAggregates == value)
          return;

        _sampleAggregates = value;
        
        Playable.macOS.Services.TaskRunner.Instance.InvokeOnMain(() => NeedsDisplay = true);
      }
    }

    public override void DrawRect(CGRect dirtyRect)
    {
      if (_sampleAggregates == null || _sampleAggregates.Length == 0)
        return;

      nfloat viewWidth = Frame.Width;
      nfloat viewHeight = Frame.Height;
      if (viewWidth <= 0 || viewHeight <= 0)
        return;

      DoubleRange aggregateIndexRange = GetAggregateIndexRange();

      // Example: 10,000 aggregates with a range of 0.2–0.3 give indexes 2,000–3,000. On a
      // 500-point view, 1,000 ≥ 500, so lines are drawn at two aggregates per pixel.
      if (aggregateIndexRange.Length >= viewWidth)
      {
        DrawAsLines(aggregateIndexRange, viewWidth, viewHeight);
      }
      else
      {
        DrawAsRoundedVerticalBars(aggregateIndexRange, viewWidth, viewHeight);
      }
    }

    private DoubleRange GetAggregateIndexRange()
    {
      int aggregatesCount = _sampleAggregates.Length;
      // The indexes stay fractional here, and the line drawer truncates them for each pixel.
      double start = aggregatesCount * _viewProportionRange.Start;
      double end = aggregatesCount * _viewProportionRange.End;
      return new DoubleRange(start, end);
    }

    private void DrawAsLines(DoubleRange aggregateIndexRange, nfloat viewWidth, nfloat viewHeight)
    {
      CGContext context = NSGraphicsContext.CurrentContext?.CGContext;
      if (context == null)
        return;

      double indexFactor = aggregateIndexRange.Length / viewWidth;

      for (int pixel = 0; pixel < viewWidth; pixel++)
      {
        double startIndex = aggregateIndexRange.Start + indexFactor * pixel;
        double endIndex = startIndex + indexFactor;

        // The end is capped at the array length because the start plus indexFactor can run past it
        // on the last pixel.
        SampleAggregate sampleAggregate = AmplitudeRangeAggregator.Aggregate(_sampleAggregates, (int)startIndex, (int)Math.Min(endIndex, _sampleAggregates.Length));

        int x1 = pixel;
        int x2 = pixel + 1;

        // An amplitude a maps to (1 + a) * height / 2. With a height of 100, -0.5 gives 25 and 0.5
        // gives 75.
        int y1 = (int)((1 + sampleAggregate.Minimum) * viewHeight / 2);
        int y2 = (int)((1 + sampleAggregate.Maximum) * viewHeight / 2);

        // Keeps a flat column at least one pixel tall so it still shows.
        if (y1 == y2)
          y2++;

        context.SetFillColor(_waveTipsColor);
        DrawRectangle(context, x1, y1, x2, y2);

        int length = y2 - y1;
        // Adding 0.5 before the int cast rounds to the nearest value. Example: y1 25 and y2 75
        // give a length of 50, so the core runs from 38 to 63.
        int yc1 = (int)(y1 + _shadedLengthFactor * length + 0.5);
        int yc2 = (int)(y2 - _shadedLengthFactor * length + 0.5);

        context.SetFillColor(_waveColor);
        DrawRectangle(context, x1, yc1, x2, yc2);
      }
    }

    private void DrawAsRoundedVerticalBars(DoubleRange aggregateIndexRange, nfloat viewWidth, nfloat viewHeight)
    {
      CGContext context = NSGraphicsContext.CurrentContext?.CGContext;
      if (context == null)
        return;

      AggregateDrawingData aggregateDrawingData = AggregateDrawing.GetAggregateDrawingData(_sampleAggregates, aggregateIndexRange, (float)viewWidth, 3, 40, 2);
      int lineWidth = aggregateDrawingData.LineWidth;

      foreach (PlacedAggregate placedAggregate in aggregateDrawingData.PlacedAggregates)
      {
        int position = placedAggregate.Position;

        SampleAggregate sampleAggregate = placedAggregate.SampleAggregate;
        int y1 = (int)((1 + sampleAggregate.Minimum) * viewHeight / 2);
        int y2 = (int)((1 + sampleAggregate.Maximum) * viewHeight / 2);

        int length = y2 - y1;
        int yc1 = (int)(y1 + _shadedLengthFactor * length + 0.5);
        int yc2 = (int)(y2 - _shadedLengthFactor * length + 0.5);

        context.SetFillColor(_waveTipsColor);
        GraphicsContext.DrawRoundedVerticalLine(context, position, y1, lineWidth, y2 - y1);
        context.SetFillColor(_waveColor);
        GraphicsContext.DrawRoundedVerticalLine(context, position, yc1, lineWidth, yc2 - yc1);
      }
    }

    private static void DrawRectangle(CGContext context, int x1, int y1, int x2, int y2)
    {
      var rect = new CGRect(x1, y1, x2 - x1, y2 - y1);
      context.FillRect(rect);
    }

    public override void ScrollWheel(NSEvent theEvent)
    {
      ScrollEventHandler.Scroll(theEvent, this, _applicationViewModel.SelectedTrackViewModel);
    }
  }
}
