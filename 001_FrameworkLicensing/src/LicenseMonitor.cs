/*
 * Periodically checks licensing, either through leases on CodeMeter containers or through an
 * optional legacy verifier, and reports progress and a validity result through
 * LicensingCommunicationServer. A 72-hour timer or a forced call enters RunLicenseValidationAsync,
 * which proceeds only while this instance holds a machine-wide named mutex. ValidateLicenseAsync
 * renews existing leases by releasing, updating and re-leasing them, or it attempts a full lease
 * while one is forced. Missing containers or failures fall back to the legacy verifier, and a
 * legacy success switches the monitor to legacy-only checks.
 */
using Framework.Licensing.Data;
using Framework.Licensing.TELDEVEL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace Framework.Licensing
{
    public sealed class LicenseMonitor : IDisposable
    {
        private const uint INTERVAL_HOURS = 72U;
        private const string MUTEX_NAME = "4f453a2f-ce05-406f-99c3-8d39af9862ce";

        private readonly string m_name;
        /// <summary>
        /// Elapsed fires on a thread-pool thread, and the handler stops and restarts the timer, so
        /// each 72-hour wait starts after a run ends.
        /// </summary>
        private readonly System.Timers.Timer m_timer = new(TimeSpan.FromHours(INTERVAL_HOURS));
        /// <summary>
        /// Outside MutexCheck, this is non-null only while this instance owns the named mutex.
        /// </summary>
        private Mutex? m_instanceMutex;
        private readonly bool m_useTestEnvironment;
        private bool m_searchLocalOnly;
        /// <summary>
        /// Cleared only when Container.TryFullLease succeeds, so later runs keep taking the
        /// full-lease path until one does.
        /// </summary>
        private bool m_forceLicenseLease;
        private readonly List<TELDEVELProductCode> m_coreProducts;
        private readonly List<TELDEVELProductCode> m_additionalProducts;

        public ILicenseVerifier? VizLicCntlrForLegacy { get; set; }
        /// <summary>
        /// Set when a legacy license is found or when no core products exist; while the verifier
        /// supports legacy registration, later checks then skip containers entirely.
        /// </summary>
        public bool CheckOnlyLegacyLicense { get; set; }
        /// <summary>
        /// UseTestEnvironment is a static on CodeMeter, so setting it affects every user of that
        /// class. The mutex result is ignored here, and no validation runs until the timer fires or
        /// ForceLicenseValidation is called.
        /// </summary>
        public LicenseMonitor(string name, List<TELDEVELProductCode> coreProducts, List<TELDEVELProductCode> additionalProducts, bool localOnly, bool useTestEnvironment)
        {
            m_searchLocalOnly = localOnly;
            m_coreProducts = coreProducts;
            m_additionalProducts = additionalProducts;
            m_useTestEnvironment = useTestEnvironment;
            TELDEVEL.CodeMeter.UseTestEnvironment = useTestEnvironment;
            m_name = name;
            m_timer.Elapsed += Timer_Elapsed;
            m_timer.Start();
            MutexCheck();
        }
        /// <summary>
        /// Forces a full license lease and validation.
        /// </summary>
        public async void ForceLicenseValidation()
        {
            m_forceLicenseLease = true;

            LicensingCommunicationServer.Send<LicenseMessage>(new LicenseMessage()
            {
                Message = "Monitor " + m_name + " forcing license validation."
            });

            await RunLicenseValidationAsync();
        }
        /// <summary>
        /// Returns true if this instance already holds the mutex or has just created it with
        /// initial ownership. An existing mutex grants no ownership, so the handle is dropped and
        /// false is returned; later calls retry, so a monitor can take over once the holder
        /// disposes its handle. The Global\ prefix puts the name in the namespace shared by all
        /// sessions. Any exception also yields false.
        /// </summary>
        private bool MutexCheck()
        {
            try
            {
                // Has already been aquired, and not yet released....
                if (m_instanceMutex != null) { return true; }

                // If not, on global mutex, create a named mutex.
                m_instanceMutex = new Mutex(true, $"Global\\{MUTEX_NAME}"
                    , out bool newOnGlobalPrefix);

                if (!newOnGlobalPrefix)
                {
                    m_instanceMutex?.Dispose();
                    m_instanceMutex = null;
                    return false;
                }

                LicensingCommunicationServer.Send<LicenseMessage>(new LicenseMessage()
                {
                    Message = "Monitor " + m_name + " mutex aquired."
                });

                return true;
            }
            catch (Exception ex)
            {
                m_instanceMutex?.Dispose();
                m_instanceMutex = null;

                LicensingCommunicationServer.Send<LicenseException>(new LicenseException()
                {
                    Message = $"Monitor {m_name} mutex exception: {ex}"
                });

                return false;
            }
        }

        /// <summary>
        /// Success sticks through CheckOnlyLegacyLicense. Returns false when no verifier is set or
        /// it lacks legacy registration.
        /// </summary>
        private bool HasLegacyLicense(bool debugMode = false, bool showExpirationPopup = true)
        {
            if (VizLicCntlrForLegacy != null && VizLicCntlrForLegacy.SupportsLegacyRegistration() && VizLicCntlrForLegacy.ValidLicensesExist(debugMode, showExpirationPopup))
            {
                CheckOnlyLegacyLicense = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Runs while a forced lease is pending. It auto-updates every associated ticket on local
        /// containers, then tries to lease all core and additional products at once on the filtered
        /// containers.
        /// </summary>
        private async Task<bool> ForceLicenseLeaseAndValidateAsync()
        {
            try
            {
                if (CheckOnlyLegacyLicense)
                {
                    // A missing or unsupported verifier lets even legacy-only mode fall through to
                    // the container checks.
                    if (VizLicCntlrForLegacy != null && VizLicCntlrForLegacy.SupportsLegacyRegistration())
                        return VizLicCntlrForLegacy.ValidLicensesExist(false, true);
                }

                // With no core products only the legacy verifier can decide, and
                // GetValidContainers would throw on First().
                if (m_coreProducts == null || m_coreProducts.Count == 0)
                {
                    CheckOnlyLegacyLicense = true;
                    if (VizLicCntlrForLegacy != null && VizLicCntlrForLegacy.SupportsLegacyRegistration())
                        return VizLicCntlrForLegacy.ValidLicensesExist(false, false);
                    else
                        return false;
                }

                IEnumerable<Container> containers = GetValidContainers();

                if (!containers.Any())
                {
                    LicensingCommunicationServer.Send<LicenseMessage>(new LicenseMessage()
                    {
                        Message = "Monitor " + m_name + " there are no containers to validate."
                    });

                    return HasLegacyLicense();
                }

                // Filtering after the first empty check lets the two messages tell no containers
                // apart from no local ones.
                if (m_searchLocalOnly)
                {
                    containers = containers.Where(x => x.IsLocal);
                }

                if (!containers.Any())
                {
                    LicensingCommunicationServer.Send<LicenseMessage>(new LicenseMessage()
                    {
                        Message = "Monitor " + m_name + " there are no local containers to validate."
                    });

                    return HasLegacyLicense();
                }

                // Update failures are only reported, and the lease attempt still runs.
                try
                {
                    foreach (var container in containers.Where(x => x.IsLocal))
                    {
                        foreach(var ticketId in container.AssociatedTicketIds)
                        {
                            await container.ExecuteLicenseAutoUpdateAsync(ticketId);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LicensingCommunicationServer.Send<LicenseMessage>(new LicenseMessage()
                    {
                        Message = $"Monitor {m_name} update exception: {ex}"
                    });
                }

                // Item1 is the success flag; clearing m_forceLicenseLease sends the next run down
                // the renewal path.
                var result = Container.TryFullLease(m_coreProducts, m_additionalProducts, containers);

                if (result.Item1)
                {
                    m_forceLicenseLease = false;
                }
                else
                {
                    return HasLegacyLicense();
                }

                return true;
            }
            catch (Exception ex)
            {
                LicensingCommunicationServer.Send<LicenseException>(new LicenseException()
                {
                    Message = $"Monitor {m_name} validation exception: {ex}"
                });

                return HasLegacyLicense();
            }
        }
        /// <summary>
        /// This renewal path sits behind the same guards as the forced one, but it also needs a
        /// container with an active lease. Example: local A holds P1 and P2, remote B holds none;
        /// P1 and P2 are disposed, A's tickets are updated, then P1 and P2 are leased on A again
        /// while B's empty list does nothing.
        /// </summary>
        private async Task<bool> ValidateLicenseAsync()
        {
            if (m_forceLicenseLease)
            {
                return await ForceLicenseLeaseAndValidateAsync();
            }

            try
            {
                if (CheckOnlyLegacyLicense)
                {
                    if (VizLicCntlrForLegacy != null && VizLicCntlrForLegacy.SupportsLegacyRegistration())
                        return VizLicCntlrForLegacy.ValidLicensesExist(false, false);
                }

                if (m_coreProducts == null || m_coreProducts.Count == 0)
                {
                    CheckOnlyLegacyLicense = true;
                    return HasLegacyLicense(false, false);
                }

                IEnumerable<Container> containers = GetValidContainers();

                if (!containers.Any())
                {
                    LicensingCommunicationServer.Send<LicenseMessage>(new LicenseMessage()
                    {
                        Message = "Monitor " + m_name + " there are no containers to validate."
                    });

                    return HasLegacyLicense(false, false);
                }

                if (m_searchLocalOnly)
                {
                    containers = containers.Where(x => x.IsLocal);
                }

                if (!containers.Any())
                {
                    LicensingCommunicationServer.Send<LicenseMessage>(new LicenseMessage()
                    {
                        Message = "Monitor " + m_name + " there are no local containers to validate."
                    });

                    return HasLegacyLicense(false, false);
                }

                // Get containers with an active lease
                // These will get deallocated so they can then be reallocated.
                var containersWithLeasesActive = containers
                    .Where(x => x.ActiveLeases.Any())
                    .ToList();

                // With nothing to renew, validity is left to the legacy verifier rather than
                // leasing anew.
                if (!containersWithLeasesActive.Any())
                {
                    LicensingCommunicationServer.Send<LicenseMessage>(new LicenseMessage()
                    {
                        Message = "Monitor " + m_name + " there are no active containers to validate."
                    });

                    return HasLegacyLicense(false, false);
                }

                // Release the active leases so they can be renewed after the update.
                var temp = containers.Select(x => (x.Serial
                    , x.ActiveLeases.ToList())).ToList();
                // The lease lists were copied before disposal, so re-leasing later works from this
                // snapshot whatever ActiveLeases reports afterwards.
                foreach (var pair in temp)
                {
                    pair.Item2.ForEach(x => {
                        x.Dispose();
                        LicensingCommunicationServer.Send<LicenseMessage>(new LicenseMessage()
                        {
                            Message = $"Monitor {m_name} deallocating {x.ProductCode}."
                        });
                    });
                }

                try
                {
                    // Only local containers that held leases are updated; failures are reported
                    // and re-leasing still runs.
                    foreach (var container in containersWithLeasesActive.Where(x=> x.IsLocal))
                    {
                        foreach (var ticketId in container.AssociatedTicketIds)
                        {
                            await container.ExecuteLicenseAutoUpdateAsync(ticketId);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LicensingCommunicationServer.Send<LicenseException>(new LicenseException()
                    {
                        Message = $"Monitor {m_name} update exception: {ex}"
                    });
                }

                // Lease the previously active products again.
                foreach (var pair in temp)
                {
                    // Single throws unless exactly one container has this serial. That exception,
                    // like a failing Lease, lands in the catch below and falls back to the legacy
                    // check.
                    var container = containers.Single(x => x.Serial == pair.Item1);
                    pair.Item2.ForEach(x =>
                    {
                        LicensingCommunicationServer.Send<LicenseMessage>(new LicenseMessage()
                        {
                            Message = $"Monitor{m_name} leasing {x.ProductCode}..."
                        });
                        container.Lease(x.ProductCode);
                    });
                }

                // True means the renewal ran to the end; no lease outcome is checked here.
                return true;
            }
            catch (Exception ex)
            {
                LicensingCommunicationServer.Send<LicenseException>(new LicenseException()
                {
                    Message = $"Monitor {m_name} validation exception: {ex}"
                });

                return HasLegacyLicense(false, false);
            }
        }

        /// <summary>
        /// Gathers the container types of core products and then additional ones, keeps the first
        /// per Firmcode and CmActId pair (so core entries win), and queries CodeMeter with the
        /// first core product, dropping repeated ContainerSerials. Callers check that the core list
        /// is non-empty first.
        /// </summary>
        private IEnumerable<Container> GetValidContainers()
        {
            var wctypes = m_coreProducts.SelectMany(x => x.GetContainerTypes(m_useTestEnvironment)).ToList();

            if (m_additionalProducts.Count > 0)
            {
                var wctypes2 = m_additionalProducts.SelectMany(x => x.GetContainerTypes(m_useTestEnvironment)).ToList();
                wctypes.AddRange(wctypes2); // Add any additional products here...
            }

            // Remove duplicate containers
            wctypes = wctypes.GroupBy(x => new { x.Firmcode, x.CmActId })
                             .Select(x => x.First())
                             .ToList();

            var containers = TELDEVEL.CodeMeter.GetContainers(m_coreProducts.First(), m_useTestEnvironment, m_searchLocalOnly, wctypes).DistinctBy(x => x.ContainerSerial).ToList();

            return containers;
        }

        /// <summary>
        /// Processes that don't hold the mutex send no result at all, and any exception escaping
        /// validation is reported as invalid.
        /// </summary>
        private async Task RunLicenseValidationAsync()
        {
            // Prevent concurrent execution
            if (!MutexCheck())
            {
                return;
            }

            LicensingCommunicationServer.Send<LicenseMessage>(new LicenseMessage()
            {
                Message = "Monitor " + m_name + " runtime license validation check."
            });

            try
            {
                bool isValid = await ValidateLicenseAsync();
                LicensingCommunicationServer.Send<LicenseValidationCheckResult>(new LicenseValidationCheckResult()
                {
                    IsValid = isValid
                });
            }
            catch
            {
                LicensingCommunicationServer.Send<LicenseValidationCheckResult>(new LicenseValidationCheckResult()
                {
                    IsValid = false
                });
            }
        }

        /// <summary>
        /// The empty catch lets the timer restart on every path, and stopping first keeps a slow
        /// run from meeting another tick.
        /// </summary>
        private async void Timer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            try
            {
                m_timer.Stop();

                await RunLicenseValidationAsync();
            }
            catch (Exception)
            {
            }

            m_timer.Start();
        }

        /// <summary>
        /// The timer goes first so no new run starts during teardown, and only the mutex holder
        /// announces the handoff.
        /// </summary>
        public void Dispose()
        {
            m_timer.Dispose();

            if (m_instanceMutex != null)
            {
                LicensingCommunicationServer.Send<LicenseMessage>(new LicenseMessage()
                {
                    Message = "Monitor " + m_name + " mutex handoff."
                });
            }
            m_instanceMutex?.Dispose();
        }
    }
}
