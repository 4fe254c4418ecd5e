/*
 * Exception types for the retrieval code. ExistingFilePathException and
 * NoAssociatedClientsException carry only a message and an optional inner exception.
 * SearchServerException also records the names of failed search hosts, upper-cased with ToUpper,
 * in a list that every constructor creates through init before adding anything. More names can be
 * added after construction, and callers read them back as an array. SearchServerTimeoutException
 * passes all its arguments to the matching base constructor, so it keeps hosts the same way and
 * differs only by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvevel.InfoRetrieval
{
    public class ExistingFilePathException : Exception
    {
        public ExistingFilePathException()
        {
        }

        public ExistingFilePathException(string message)
            : base(message)
        {
        }

        public ExistingFilePathException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// raised when one or more search servers fail; keeps the
    /// upper cased names of the failed hosts.
    /// </summary>
    public class SearchServerException : Exception
    {
        /// <summary>
        /// Holds upper-cased host names in insertion order; the constructors keep duplicates, while
        /// the AddFailedSolrHostname methods skip names already held.
        /// </summary>
        private List<string> solrHostNames;

        private void init()
        {
            solrHostNames = new List<string>();
        }

        public SearchServerException(string failedSolrHost)
        {
            init();
            // A null or empty host is skipped, leaving the list empty.
            if (!string.IsNullOrEmpty(failedSolrHost))
            {
                solrHostNames.Add(failedSolrHost.ToUpper());
            }
        }

        public SearchServerException(IEnumerable<string> failedSolrHosts)
        {
            init();
            if (failedSolrHosts != null)
            {
                // A null collection is skipped, but a null entry inside it makes ToUpper throw;
                // duplicates are kept, so "a" and "A" give two "A" entries.
                solrHostNames.AddRange(failedSolrHosts.Select(host => host.ToUpper()));
            }
        }

        public SearchServerException(string message, string failedSolrHost)
            : base(message)
        {
            init();
            if (!string.IsNullOrEmpty(failedSolrHost))
            {
                solrHostNames.Add(failedSolrHost.ToUpper());
            }
        }

        public SearchServerException(string message, IEnumerable<string> failedSolrHosts)
            : base(message)
        {
            init();
            if (failedSolrHosts != null)
            {
                solrHostNames.AddRange(failedSolrHosts.Select(host => host.ToUpper()));
            }
        }

        public SearchServerException(string message, Exception innerException, string failedSolrHost)
            : base(message, innerException)
        {
            init();
            if (!string.IsNullOrEmpty(failedSolrHost))
            {
                solrHostNames.Add(failedSolrHost.ToUpper());
            }
        }

        public SearchServerException(string message, Exception innerException, IEnumerable<string> failedSolrHosts)
            : base(message, innerException)
        {
            init();
            if (failedSolrHosts != null)
            {
                solrHostNames.AddRange(failedSolrHosts.Select(host => host.ToUpper()));
            }
        }

        public void AddFailedSolrHostname(string failedHostname)
        {
            // Compares after upper-casing, so "node1" is not added when "NODE1" is already held;
            // null or empty names are ignored.
            if (!string.IsNullOrEmpty(failedHostname) && !solrHostNames.Contains(failedHostname.ToUpper()))
            {
                solrHostNames.Add(failedHostname.ToUpper());
            }
        }

        public void AddFailedSolrHostname(IEnumerable<string> failedHostnames)
        {
            if (failedHostnames != null)
            {
                // Upper-cases the incoming names before the filter, so each is compared with the
                // stored names in the same case.
                failedHostnames = failedHostnames.Select(host => host.ToUpper());
                solrHostNames.AddRange(failedHostnames.Where(host => !solrHostNames.Contains(host)));
            }
        }

        public string[] GetFailedSolrHostnames()
        {
            // Returns a new array, so changes to it do not affect the names held by the exception.
            return solrHostNames.ToArray();
        }
    }

    public class SearchServerTimeoutException : SearchServerException
    {
        public SearchServerTimeoutException(string failedSolrHost)
            : base(failedSolrHost)
        {
        }

        public SearchServerTimeoutException(IEnumerable<string> failedSolrHosts)
            : base(failedSolrHosts)
        {
        }

        public SearchServerTimeoutException(string message, IEnumerable<string> failedSolrHosts)
            : base(message, failedSolrHosts)
        {
        }

        public SearchServerTimeoutException(string message, Exception innerException, string failedSolrHost)
            : base(message, innerException, failedSolrHost)
        {
        }

        public SearchServerTimeoutException(string message, Exception innerException, IEnumerable<string> failedSolrHosts)
            : base(message, innerException, failedSolrHosts)
        {
        }
    }

    public class NoAssociatedClientsException : Exception
    {
        public NoAssociatedClientsException()
        {
        }

        public NoAssociatedClientsException(string message)
            : base(message)
        {
        }

        public NoAssociatedClientsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
