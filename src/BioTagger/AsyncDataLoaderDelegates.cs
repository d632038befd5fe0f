/*
 * Declares four callback signatures whose first parameter is the AsyncDataLoader, so a handler can
 * tell which loader invoked it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using OpenCvSharp;
using OpenCvSharp.Extensions;


namespace BioTagger
{
	/// <summary>
	/// The result is a HashSet, so each DateTime appears at most once.
	/// </summary>
	public delegate void delegateGotList(AsyncDataLoader async, HashSet<DateTime> result);
	public delegate void delegateChangeDrawOption(AsyncDataLoader async, string drawOption);
	public delegate void delegateAsyncLoaded(AsyncDataLoader async, DateTime begin, DateTime end, int count);
	public delegate void delegateAllLoaded(AsyncDataLoader async, DateTime begin, DateTime end);
	
}
