/*
 * Interface whose one method takes a list of argument strings and returns a bool.
 */
using System.Collections.Generic;

namespace Microsoft.Shell {
	public interface ISingleInstanceApp {
		bool SignalExternalCommandLineArgs(IList<string> args);
	}
}
