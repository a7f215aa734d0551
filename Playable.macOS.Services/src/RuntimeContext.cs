/*
 * Exposes the IsDeveloper user default as the runtime developer flag.
 */
using Playable.Application.Settings;

namespace Playable.macOS.Services;

public class RuntimeContext : IRuntimeContext
{
	public bool IsDeveloper => UserDefaults.IsDeveloper;
}
