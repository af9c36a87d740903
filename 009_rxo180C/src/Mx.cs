using System.Threading;

using EvdeFen.Sql;

namespace rxo180C
{
    /// <summary>
    /// Wraps a request to allow for retries when it fails.
    /// </summary>
    internal class Mx : Vx
    {
        /// <summary>
        /// Creates a new instance of the <see cref="rxo180C.Mx"/> class
        /// with the specified connection and request.
        /// </summary>
        /// <param name="connection">The connection whose retry settings are used.</param>
        /// <param name="request">The wrapped request.</param>
        public Mx (IDataConnection connection, Vx request)
        {
            this.connection = connection;
            this.request = request;
            this.errors = new NCu<WW> ();
            this.attempts = 0;
            this.waitTime = this.GetRetryWaitTime ();
            this.maxRetries = this.GetMaximumRetries ();
        }

        /// <summary>
        /// Sends the wrapped request, looking for request errors,
        /// and retrying the request until it is completed, or has reached the retry limit.
        /// </summary>
        public void fx ()
        {
            bool succeeded = false;

            // The limit counts failed attempts, and maxRetries is at least 1, so the request is
            // sent at least once. Only WW errors are retried; other exceptions propagate at once.
            while (!this.IsRetryLimitReached ())
            {
                try
                {
                    this.request.fx ();
                    succeeded = true;
                    break;
                }
                catch (WW ex)
                {
                    // The sleep happens before RegisterError doubles the wait. With the defaults,
                    // 4 failures wait 2000, 4000, 8000 and 16000 ms, then return quietly, and the
                    // errors stay available through j.
                    Thread.Sleep (this.waitTime);
                    this.RegisterError (ex);
                }
            }

            // Clear out the error list if the request succeeded.
            if (succeeded)
                this.errors.Clear ();
        }

        /// <summary>
        /// Sends the wrapped request once.
        /// </summary>
        public void b ()
        {
            this.request.fx ();
        }

        public NCu<NYt> fp ()
        {
            bool succeeded = false;
            NCu<NYt> rows = null;

            while (!this.IsRetryLimitReached ())
            {
                try
                {
                    rows = this.request.fp ();
                    succeeded = true;
                    break;
                }
                catch (WW ex)
                {
                    Thread.Sleep (this.waitTime);
                    this.RegisterError (ex);
                }
            }

            if (succeeded)
                this.errors.Clear ();

            // Rows stay null when every attempt failed.
            return rows;
        }

        public NCu<WW> j ()
        {
            return this.errors;
        }

        /// <summary>
        /// Determines whether or not to break out of the request loop.
        /// </summary>
        /// <returns>True when the retry limit is reached.</returns>
        private bool IsRetryLimitReached ()
        {
            return this.attempts >= this.maxRetries;
        }

        /// <summary>
        /// Records a failed attempt and doubles the wait time before the next one.
        /// </summary>
        /// <param name="error">The error of the failed attempt.</param>
        private void RegisterError (WW error)
        {
            this.attempts++;

            // Wait time increases per exception retry.
            this.waitTime *= 2;
            this.errors.Add (error);

            ul provider = this.connection as ul;

            if (provider != null)
            {
                provider.cx (YQ.q ("Retrying the request attempt number [{0}] after finding error: {1}", new object[] { this.attempts, WY.Wi (error) }), 2);
            }
        }

        /// <summary>
        /// Uses the RetryWaitTime of the connection if set, else the configured one,
        /// else the default value.
        /// </summary>
        /// <returns>The wait time in milliseconds.</returns>
        private int GetRetryWaitTime ()
        {
            int waitTime = 0;

            try
            {
                // A missing or non-numeric property gives -1, and so does an Ol error. A value of
                // 0 or more is used as is, including 0, which means no wait.
                waitTime = WY.u (this.connection.GetConnectionProperty ("RetryWaitTime"), -1);
            }
            catch (Ol)
            {
                waitTime = -1;
            }

            if (waitTime > -1)
                return waitTime;

            if (CuH.q.GetConfigAsInteger (DbOptions.RetryWaitTime) > -1)
                return CuH.q.GetConfigAsInteger (DbOptions.RetryWaitTime);

            return 2000;
        }

        /// <summary>
        /// Uses the MaximumRequestRetries of the connection if set, else the configured one,
        /// else the default value; the result is at least 1.
        /// </summary>
        private int GetMaximumRetries ()
        {
            int retries = 0;

            try
            {
                retries = WY.u (this.connection.GetConnectionProperty ("MaximumRequestRetries"), -1);
            }
            catch (Ol)
            {
                retries = -1;
            }

            if (retries <= -1)
            {
                if (CuH.q.GetConfigAsInteger (DbOptions.MaximumRequestRetries) > -1)
                    retries = CuH.q.GetConfigAsInteger (DbOptions.MaximumRequestRetries);
                else
                    retries = 4;
            }

            // A configured value of 0 is raised to 1, so the request is always tried once.
            if (retries <= 0)
                retries = 1;

            return retries;
        }

        private IDataConnection connection;
        private int attempts;
        private int waitTime;
        private int maxRetries;

        private Vx request;

        private NCu<WW> errors;
    }
}
