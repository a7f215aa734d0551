/*
 * Shows the AppKit open and save panels modally and turns the chosen URLs into file system paths.
 * Both open methods build a panel through GetOpenPanel(fileTypes), set single or multiple
 * selection, then run it through GetPathsOrNull. FileTypeConverter turns FileType values into the
 * extension strings the panels filter on.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using Playable.Application.Files;

namespace Playable.macOS.Services;

public class FileDialogService : IFileDialogService
{
	private readonly IFileTypeConverter _fileTypeConverter;

	public FileDialogService(IFileTypeConverter fileTypeConverter)
	{
		_fileTypeConverter = fileTypeConverter;
	}

	/// <summary>
	/// With multiple selection off the panel yields at most one URL, so SingleOrDefault returns
	/// that path, or null on cancel.
	/// </summary>
	public string? GetOpenFilePathOrNull(FileType[] fileTypes)
	{
		NSOpenPanel openPanel = GetOpenPanel(fileTypes);
		openPanel.AllowsMultipleSelection = false;
		string[]? paths = GetPathsOrNull(openPanel);

		return paths?.SingleOrDefault();
	}

	public string[] GetOpenFilePathsOrNull(FileType[] fileTypes)
	{
		NSOpenPanel openPanel = GetOpenPanel(fileTypes);
		openPanel.AllowsMultipleSelection = true;

		return GetPathsOrNull(openPanel);
	}

	/// <summary>
	/// RunModal blocks until the user closes the panel; only an OK response reads Urls, so a cancel
	/// yields null rather than an empty array.
	/// </summary>
	private string[]? GetPathsOrNull(NSOpenPanel openPanel)
	{
		NSUrl[]? urls = null;
		if (openPanel.RunModal() == (int)NSModalResponse.OK)
		{
			urls = openPanel.Urls;
		}

		return urls?.Select(url => url.Path!).ToArray();
	}

	/// <summary>
	/// Restricts the panel to files only; the cast relies on FileTypeConverter returning a string
	/// array.
	/// </summary>
	private NSOpenPanel GetOpenPanel(FileType[] fileTypes)
	{
		NSOpenPanel openPanel = GetOpenPanel();
		openPanel.CanChooseFiles = true;
		openPanel.CanChooseDirectories = false;
		openPanel.AllowedFileTypes = (string[])_fileTypeConverter.Convert(fileTypes);

		return openPanel;
	}

	/// <summary>
	/// For actionName "Export" the panel shows label "Export As:" and button "Export"; with no
	/// actionName both fall back to "Save". A null defaultFilePath gives a null file name, so
	/// "Untitled" is offered.
	/// </summary>
	public string? GetSaveAsFilePathOrNull(FileType fileType, string? defaultFilePath, string? dialogTitle = null, string? actionName = null)
	{
		string? defaultFileName = Path.GetFileName(defaultFilePath);
		string? defaultDirectory = Path.GetDirectoryName(defaultFilePath);

		NSSavePanel savePanel = GetSavePanel();
		savePanel.Title = dialogTitle ?? "Save";
		savePanel.AllowedFileTypes = (string[])_fileTypeConverter.Convert(new FileType[] { fileType });
		savePanel.NameFieldLabel = actionName == null ? "Save As:" : $"{actionName} As:";
		savePanel.Prompt = actionName ?? "Save";
		savePanel.NameFieldStringValue = defaultFileName ?? "Untitled";
		if (defaultDirectory != null)
		{
			savePanel.Directory = defaultDirectory;
		}

		nint result = savePanel.RunModal();
		if (result != (int)NSModalResponse.OK)
		{
			return null;
		}

		// Returns null on cancel or when the panel has no URL.
		return savePanel.Url?.Path!;
	}

	private static Task<int> RunAsSheet(NSSavePanel savePanel)
	{
		var result = new TaskCompletionSource<int>();
		savePanel.BeginSheet(NSApplication.SharedApplication.MainWindow, response => result.TrySetResult((int)response));
		return result.Task;
	}

	/// <summary>
	/// Both factory methods return a new panel instance each call.
	/// </summary>
	private NSOpenPanel GetOpenPanel()
	{
		return NSOpenPanel.OpenPanel;
	}

	private NSSavePanel GetSavePanel()
	{
		return NSSavePanel.SavePanel;
	}
}
