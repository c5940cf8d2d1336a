using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace dvr2wmv_cmd
{
	/// <summary>
	/// Parses "/name value", "//name value" and "/name/value" style arguments into a
	/// case-insensitive dictionary; the first occurrence of a name wins and later duplicates are
	/// ignored.
	/// </summary>
	public class ArgParse
	{

	StringDictionary Params;
	// Constructor
	public ArgParse(string[] Args)
	{
	Params = new StringDictionary();
	// Split with a count of 3 yields 1 part for a bare value, 2 for "/name" and 3 for
	// "/name/value" or "//name/value": the slash after the name splits too, one in a bare value
	// does not.
	Regex Splitter = new Regex(@"^/{1,2}|(?<=^/{1,2}[^/]+)/",RegexOptions.IgnoreCase|RegexOptions.Compiled);

	// Strips one optional leading and trailing quote, so "'abc'" becomes abc; the quotes need not
	// match.
	Regex Remover = new Regex(@"^['""]?(.*?)['""]?$",
	RegexOptions.IgnoreCase
		|RegexOptions.Compiled);

	string Parameter = null;
	string[] Parts;

	// Valid parameters forms:
	// {/,//}param ((",')value(",'))
	// Examples: 
	// /param1 value1 //param2 /param3 "Test-:-work"
	foreach(string Txt in Args)
	{
	// Look for new parameters (/ or //)
	Parts = Splitter.Split(Txt,3);

	switch(Parts.Length){
	// Found a value (for the last parameter 
	// found (space separator))
	case 1:
	if(Parameter != null)
	{
	// A value for a parameter that was already set is dropped, keeping the earlier value.
	if(!Params.ContainsKey(Parameter))
	{
		Parts[0] = 
			Remover.Replace(Parts[0], "$1");

		Params.Add(Parameter, Parts[0]);
	}
	Parameter=null;
	}
	// else Error: no parameter waiting for a value (skip)
	break;

	// Found just a parameter
	case 2:
	// The last parameter is still waiting. 
	// With no value, set it to true.
	if(Parameter!=null)
	{
		if(!Params.ContainsKey(Parameter)) 
		Params.Add(Parameter, "true");
	}
				
	// Holds the name until the next argument decides whether it is a value or another switch.
	Parameter=Parts[1];
	break;

	// Parameter with enclosed value
	case 3:
				
	// The last parameter is still waiting. 
	// With no value, set it to true.
	if(Parameter!=null)
	{
		if(!Params.ContainsKey(Parameter)) 
			Params.Add(Parameter, "true");
	}

	// An inline value completes the parameter, so nothing is left waiting.
	Parameter = Parts[1];

	// Remove possible enclosing characters (",')
	if(!Params.ContainsKey(Parameter))
	{
		Parts[2] = Remover.Replace(Parts[2], "$1");
		Params.Add(Parameter, Parts[2]);
	}

	Parameter=null;
	break;
	}
	}
	// In case a parameter is still waiting
	if(Parameter != null)
	{
		// A trailing switch with no value is stored as the string "true".
		if(!Params.ContainsKey(Parameter)) 
			Params.Add(Parameter, "true");
	}
	}

	// Retrieve a parameter value if it exists
	public string this [string Param]
	{
	get
	{
	return(Params[Param]);
	}
	}

	
	}
}
