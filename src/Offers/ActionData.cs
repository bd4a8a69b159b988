/*
 * A popup action's configuration: the name that picks its type, and context values.
 */
using System.Collections.Generic;

namespace Offers
{
public class ActionData
{
	public Dictionary<string, object> context;

	public string name;
}
}
