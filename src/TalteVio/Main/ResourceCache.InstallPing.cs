/*
 * Sends a single report of device model, SDK level, app version name and installer package to a
 * URL built from resource strings. It is coded as an async state machine driven by
 * AsyncVoidMethodBuilder. A stored boolean setting gates the work: once one download succeeds the
 * setting is saved as true and later runs skip the request. A failed download is swallowed without
 * saving the flag, so the next run tries again.
 */
namespace GameData {
    using System;
    using System.Net;
    using System.Runtime.CompilerServices;
    using Android.Content.PM;
    using Localization;
    using Randomness;
    internal partial class ResourceCache
    {
        private partial struct PathLoadStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// 0 means suspended on the download, -1 running and -2 finished.
            /// </summary>
            public int State;
            public AsyncVoidMethodBuilder Builder;
            private TaskAwaiter<String> Awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int state = this.State;
                try
                {
                    // On resumption (state 0) the setting check is bypassed so the pending
                    // download can be completed.
                    if (state == 0 || !AppUtilities.GetBoolSetting(ResourceStrings.DecryptResourceString(43350)))
                    {
                        string url = null;
                        if (state != 0)
                        {
                            PackageInfo packageInfo = ResourceCache.CurrentActivity.PackageManager.GetPackageInfo(ResourceCache.CurrentActivity.PackageName, 0);
                            string installer = ResourceCache.CurrentActivity.PackageManager.GetInstallerPackageName(ResourceCache.CurrentActivity.PackageName);
                            if (installer == null)
                            {
                                // A null installer package, as for sideloaded installs, is
                                // replaced with a fixed string so the URL concatenation still has
                                // a value.
                                installer = ResourceStrings.DecryptResourceString(43374);
                            }
                            // The values are joined with resource-string separators in a fixed
                            // order: model, SDK level as an integer, version name, installer.
                            url = ResourceStrings.DecryptResourceString(43390) + Android.OS.Build.Model + ResourceStrings.DecryptResourceString(43490) + (int) Android.OS.Build.VERSION.SdkInt + ResourceStrings.DecryptResourceString(43504) + packageInfo.VersionName + ResourceStrings.DecryptResourceString(43568) + installer;
                        }
                        try
                        {
                            TaskAwaiter<String> awaiter;
                            if (state != 0)
                            {
                                WebClient client = new WebClient();
                                awaiter = client.DownloadStringTaskAsync(new System.Uri(url)).GetAwaiter();
                                // If the download has not finished, the awaiter is saved, state
                                // becomes 0 and the builder schedules MoveNext to run again on
                                // completion; returning here leaves the method pending.
                                if (!awaiter.IsCompleted)
                                {
                                    state = 0;
                                    this.State = 0;
                                    this.Awaiter = awaiter;
                                    this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                    return;
                                }
                            }
                            else
                            {
                                awaiter = this.Awaiter;
                                // The stored awaiter is cleared once taken back, and state returns
                                // to -1 for the rest of this run.
                                this.Awaiter = default(TaskAwaiter<String>);
                                state = -1;
                                this.State = -1;
                            }
                            // GetResult rethrows a failed download, which the empty catch absorbs
                            // before the setting is written, so failures are retried later.
                            awaiter.GetResult();
                            AppUtilities.SetBoolSetting(ResourceStrings.DecryptResourceString(43350), true);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Errors outside the download block, such as from the package lookups, end the
                    // machine with the exception passed to the builder.
                    this.State = -2;
                    this.Builder.SetException(exception);
                    return;
                }
                this.State = -2;
                this.Builder.SetResult();
            }
            [System.Diagnostics.DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
            {
                // Forwards to the builder so it can keep the boxed copy of this struct used for
                // continuations.
                this.Builder.SetStateMachine(stateMachine);
            }
        }
    }
}
