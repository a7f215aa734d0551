/*
 * Shows the wave tracks in a one-column collection view bound to the application's current waves
 * view model. The controller follows model changes raised by the application view model. On each
 * change it re-subscribes to the loaded-or-cannot-load event, hands the model to the data source
 * and reloads, and tells the model the view's width. The collection view stays hidden until the
 * model reports processing complete, and frame-change notifications send each new width to the
 * model.
 */
using System;
using AppKit;
using CoreAnimation;
using Foundation;
using Playable.Application;
using Playable.Application.Events;
using Playable.Application.Waves;
using Playable.Common;
using Playable.Common.DependencyInjection;
using System.Threading;

namespace Playable.Mac.Views.Waves
{
  [Register("WavesViewController")]
  public class WavesViewController : NSViewController
  {
    NSObject _observer_NSViewFrameDidChangeNotification;
    
    private IWavesViewModel _wavesViewModel;

    public WaveCollectionViewDataSource Datasource { get; set; }

    CancellationTokenSource _showLoadingIndicatorCancellationTokenSource;

    private IWavesViewModel WavesViewModel
    {
      get => _wavesViewModel;
      set
      {
        if (_wavesViewModel == value)
          return;

        if (_wavesViewModel != null)
          _wavesViewModel.IsLoadedOrCannotLoadChanged -= WavesViewModelIsLoadedOrCannotLoadChanged;

        _wavesViewModel = value;

        if (_wavesViewModel != null)
          _wavesViewModel.IsLoadedOrCannotLoadChanged += WavesViewModelIsLoadedOrCannotLoadChanged;

        // Until the view loads there is no data source; ViewDidLoad fills it.
        if (!ViewLoaded)
          return;

        PopulateWithData();
        WavesViewModelChanged();
      }
    }

    public WavesViewController(IntPtr handle) : base(handle)
    {
      IApplicationViewModel applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
      applicationViewModel.WavesViewModelChanged += HandleWavesViewModelChanged;
      // Runs before the view loads, so the setter only subscribes, and ViewDidLoad does the data
      // binding.
      WavesViewModel = applicationViewModel.WavesViewModel;
    }

    private void HandleWavesViewModelChanged(object sender, EventArgs<IWavesViewModel> e)
    {
      // The setter touches AppKit views, so it runs on the main thread.
      this.InvokeOnMainThread(() => WavesViewModel = e.Value);
    }

    public override void ViewDidLoad()
    {
      base.ViewDidLoad();

      ConfigureCollectionView();
      
      // The data source has to exist before PopulateWithData, which dereferences it.
      Datasource = new WaveCollectionViewDataSource(WavesCollectionView);
      PopulateWithData();
      WavesViewModelChanged();
    }

    public override void AwakeFromNib()
    {
      base.AwakeFromNib();

      _observer_NSViewFrameDidChangeNotification = NSNotificationCenter.DefaultCenter.AddObserver(new NSString("NSViewFrameDidChangeNotification"), HandleViewFrameChanged, View);

      // Sets the first visibility from the model held since construction, hiding the collection
      // view while no model is set or processing is incomplete.
      UpdateVisibility();
    }

    public void WavesViewModelIsLoadedOrCannotLoadChanged(object sender, EventArgs e)
    {
      this.InvokeOnMainThread(UpdateVisibility);
    }

    private void HandleViewFrameChanged(NSNotification obj)
    {
      UpdateViewModel();
    }

    private void WavesViewModelChanged()
    {
      UpdateViewModel();
      UpdateVisibility();
    }

    private void UpdateViewModel()
    {
      if (WavesViewModel != null)
      {
        nfloat width = View.Frame.Width;
        // Truncates the width to a whole number, so a 640.7-point frame gives 640.
        WavesViewModel.HorizontalPixelCount = (int)width;
      }
    }
    
    private void UpdateVisibility()
    {
      // A null model counts as not processed, so the collection view stays hidden.
      bool isVisible = WavesViewModel != null && WavesViewModel.IsProcessingComplete;
      WavesCollectionView.Hidden = ! isVisible;
    }

    private void ConfigureCollectionView()
    {
      // Registers WaveCollectionViewItem under the identifier WaveItem so items can be created for
      // it.
      WavesCollectionView.RegisterClassForItem(typeof(WaveCollectionViewItem), "WaveItem");

      WavesCollectionView.WantsLayer = true;

      // A grid limited to one column stacks the waves vertically, one per row.
      var layout = new NSCollectionViewGridLayout
      {
        MaximumNumberOfColumns = 1
      };
      WavesCollectionView.CollectionViewLayout = layout;
    }

    private void PopulateWithData()
    {
      Datasource.WavesViewModel = WavesViewModel;
      WavesCollectionView.ReloadData();
    }

    [Outlet]
    WavesCollectionView WavesCollectionView { get; set; }

    void ReleaseDesignerOutlets()
    {
      if (WavesCollectionView != null)
      {
        WavesCollectionView.Dispose();
        WavesCollectionView = null;
      }
    }
  }
}
