/*
 * Tracks whether the main window is key through the view model's change event; it has no child
 * conditions and stays unsatisfied until the first event.
 */
namespace Playable.Application.Commands.Conditions
{
  public class MainWindowIsKeyCondition : ApplicationCondition
  {
    private bool _mainWindowIsKey;

    public MainWindowIsKeyCondition(IApplicationViewModel applicationViewModel)
      : base(applicationViewModel)
    {
      applicationViewModel.MainWindowIsKeyChanged += HandleMainWindowIsKeyChanged;
    }

    private void HandleMainWindowIsKeyChanged(object sender, Events.EventArgs<bool> e)
    {
      _mainWindowIsKey = e.Value;
      Update();
    }

    public override bool IsSatisfied => base.IsSatisfied && _mainWindowIsKey;
  }
}
