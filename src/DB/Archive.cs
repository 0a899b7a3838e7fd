/*
 * Contract for archivable records: an archive ID, first/last dates, archive date and archive
 * equality.
 */
using System;
using System.Data.SqlClient;
using ME.Misc;

namespace ME.DB
{
	public interface Archive
	{
        bool EqualsForArchive(object obj2);

		int ArchiveID {get; set;}
		DateTime DateFirst {get; set;}
		DateTime DateLast {get; set;}
		DateTime DateArchived {get; set;}
	}
}
