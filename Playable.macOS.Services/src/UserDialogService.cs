/*
 * Shows warning, critical and question alerts as sheets on the main window. Each public method
 * builds its alert inside InvokeOnMain, and the modal ones block there until the user answers.
 * Question relies on InvokeOnMain returning only after the action ran, as TaskRunner's
 * InvokeOnMainThread does, so the captured response is set before it is returned.
 */
using System;
using AppKit;
using Playable.Application.Users;
using Playable.Common.Tasks;

namespace Playable.macOS.Services;

public class UserDialogService : IUserDialogService
{
	private readonly ITaskRunner _taskRunner;

	public UserDialogService(ITaskRunner taskRunner)
	{
		_taskRunner = taskRunner;
	}

	public void WarnNonModal(string message)
	{
		// Runs on the main thread because AppKit alerts must be created there; BeginSheet does not
		// wait for the user, so the alert is not disposed while its sheet is shown.
		_taskRunner.InvokeOnMain(() =>
		{
			var alert = GetNewAlert();
			alert.MessageText = message;
			alert.AlertStyle = NSAlertStyle.Warning;
			alert.BeginSheet(NSApplication.SharedApplication.MainWindow);
		});
	}

	/// <summary>
	/// RunSheetModal blocks until the user dismisses the sheet, so the using block disposes the
	/// alert only afterwards.
	/// </summary>
	public void WarnModal(string message)
	{
		_taskRunner.InvokeOnMain(() =>
		{
			using var alert = GetNewAlert();
			alert.MessageText = message;
			alert.AlertStyle = NSAlertStyle.Warning;
			alert.RunSheetModal(NSApplication.SharedApplication.MainWindow);
		});
	}

	public void CriticalModal(string message)
	{
		_taskRunner.InvokeOnMain(() =>
		{
			using var alert = GetNewAlert();
			alert.MessageText = message;
			alert.AlertStyle = NSAlertStyle.Critical;
			alert.RunSheetModal(NSApplication.SharedApplication.MainWindow);
		});
	}

	/// <summary>
	/// Buttons are added in array order, so the clicked button maps back to the response at the
	/// same index.
	/// </summary>
	public UserDialogResponse Question(string message, UserDialogResponse[] responses)
	{
		UserDialogResponse response = null;
		_taskRunner.InvokeOnMain(() =>
		{
			using var alert = GetNewAlert();
			alert.MessageText = message;
			alert.AlertStyle = NSAlertStyle.Informational;
			AddButtons(alert, responses);
			nint result = alert.RunSheetModal(NSApplication.SharedApplication.MainWindow);
			response = GetResponse(result, responses);
		});
		
		return response;
	}

	private NSAlert GetNewAlert()
	{
		return new NSAlert();
	}

	private void AddButtons(NSAlert alert, params UserDialogResponse[] responseSet)
	{
		foreach (UserDialogResponse response in responseSet)
		{
			alert.AddButton(response.Text);
		}
	}

	// (int)NSAlertButtonReturn Constant, see :: https://developer.apple.com/documentation/appkit/nsalertbuttonreturn

	private UserDialogResponse GetResponse(nint dialogResult, UserDialogResponse[] responseSet)
	{
		// The first added button returns NSAlertButtonReturn.First, each later one the next value;
		// clicking the third button gives First + 2, so index 2.
		nint arrayIndex = dialogResult - (int)NSAlertButtonReturn.First;
		return responseSet[arrayIndex];
	}
}
