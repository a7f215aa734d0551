/*
 * Binds one wave view model to its WaveView inside a collection view. Setting WaveViewModel moves
 * the proportion-range and sample-aggregate handlers from the old model to the new one, then
 * refreshes the view from the new model on the main thread. Later change events also hop to the
 * main thread before copying ViewProportionRange or SampleAggregates into the view, which then
 * marks itself for redisplay.
 */
using System;
using AppKit;
using CoreAnimation;
using Foundation;
using Playable.Application.Wave;
using Playable.Common;

namespace Playable.Mac.Views.Waves
{
  [Register("WaveCollectionViewItem")]
  public class WaveCollectionViewItem : NSCollectionViewItem
  {
    private IWaveViewModel _waveViewModel;

    public IWaveViewModel WaveViewModel
    {
      private get => _waveViewModel;
      set
      {
        if (_waveViewModel == value)
          return;

        if (_waveViewModel != null)
        {
          _waveViewModel.ViewProportionRangeChanged -= WaveViewModelViewRangeChanged;
          _waveViewModel.SampleAggregatesChanged -= WaveViewModelSampleAggregatesChanged;
        }

        _waveViewModel = value;

        if (_waveViewModel != null)
        {
          _waveViewModel.ViewProportionRangeChanged += WaveViewModelViewRangeChanged;
          _waveViewModel.SampleAggregatesChanged += WaveViewModelSampleAggregatesChanged;
          InvokeOnMainThread(() =>
          {
            UpdateViewProportionRange();
            UpdateChannelData();
          });
        }
      }
    }

    /// <summary>
    /// The item's view is cast, so the view that is loaded must be a WaveView.
    /// </summary>
    private WaveView WaveView => (WaveView) View;

    public WaveCollectionViewItem(IntPtr handle) : base(handle)
    {
      Initialize();
    }

    [Export("initWithCoder:")]
    public WaveCollectionViewItem(NSCoder coder) : base(coder)
    {
      Initialize();
    }

    /// <summary>
    /// Loads the view from the nib named WaveView in the main bundle.
    /// </summary>
    public WaveCollectionViewItem() : base("WaveView", NSBundle.MainBundle)
    {
      Initialize();
    }

    public WaveCollectionViewItem(string nibName, NSBundle nibBundle) : base(nibName, nibBundle)
    {
      Initialize();
    }

    void Initialize()
    {
    }

    private void WaveViewModelViewRangeChanged(object sender, EventArgs e)
    {
      InvokeOnMainThread(UpdateViewProportionRange);
    }
    
    private void WaveViewModelSampleAggregatesChanged(object sender, EventArgs e)
    {
      InvokeOnMainThread(UpdateChannelData);
    }

    private void UpdateViewProportionRange()
    {
      // Reads the field directly. It is called only from the setter with a model set, or from that
      // model's own events.
      WaveView.ViewProportionRange = _waveViewModel.ViewProportionRange;
    }

    private void UpdateChannelData()
    {
      InvokeOnMainThread(() =>
      {
        WaveView.ChannelData = _waveViewModel.SampleAggregates;
      });
    }
  }
}
