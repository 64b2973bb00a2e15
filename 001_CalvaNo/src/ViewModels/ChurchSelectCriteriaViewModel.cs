/*
 * Drives the church search screen with three bound commands: a code lookup, a device-location
 * search and a zip code search. Each command first clears ErrMsg, then validates its input or
 * fetches data, toggles IsBusy on the main thread, and reports the outcome through ErrMsg or a
 * MessagingCenter message. A successful code lookup goes on to push the member to the cloud. When
 * Caller is AccountSetup, it also adds the member to the email list before sending
 * MemberUpdatedInCloud. Both area searches fill Churches and send Churches only when the list has
 * entries, while the location search may send LocationPermissionRequired instead.
 */
using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services;
using CalvaNo.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using Xamarin.Forms;

namespace CalvaNo.ViewModels
{
    public class ChurchSelectCriteriaViewModel : BaseViewModel
    {
        /// <summary>
        /// A single repository instance serves the code, location and zip searches.
        /// </summary>
        IChurchesRepository _repo = new RepositoryLocator().GetService<IChurchesRepository>();

        /// <summary>
        /// Each command property raises PropertyChanged only when a different instance is assigned,
        /// and the constructor assigns all three once.
        /// </summary>
        ICommand _searchByChurchCode;
        public ICommand SearchByChurchCode
        {
            get { return _searchByChurchCode; }
            set
            {
                if (Equals(_searchByChurchCode, value))
                    return;

                _searchByChurchCode = value;
                OnPropertyChanged(nameof(SearchByChurchCode));
            }
        }

        ICommand _searchByLocation;
        public ICommand SearchByLocation
        {
            get { return _searchByLocation; }
            set
            {
                if (Equals(_searchByLocation, value))
                    return;

                _searchByLocation = value;
                OnPropertyChanged(nameof(SearchByLocation));
            }
        }

        ICommand _searchByZipCode;
        public ICommand SearchByZipCode
        {
            get { return _searchByZipCode; }
            set
            {
                if (Equals(_searchByZipCode, value))
                    return;

                _searchByZipCode = value;
                OnPropertyChanged(nameof(SearchByZipCode));
            }
        }

        /// <summary>
        /// Name of the page that opened this screen. The value AccountSetup turns on the email-list
        /// step after a code lookup, and the commands read it when they run, not when they are
        /// built.
        /// </summary>
        string _caller;
        public string Caller
        {
            get => _caller;
            set
            {
                if (string.Equals(_caller, value, StringComparison.Ordinal))
                    return;
                _caller = value;
                OnPropertyChanged(nameof(Caller));
            }
        }

        /// <summary>
        /// Holds the results of the last location or zip search. Assigning a new list raises change
        /// notification, and reassigning the same instance does nothing.
        /// </summary>
        List<ChurchListItem> _churches;
        public List<ChurchListItem> Churches
        {
            get => _churches;
            set
            {
                if (Equals(_churches, value))
                    return;
                _churches = value;
                OnPropertyChanged(nameof(Churches));
            }
        }

        public ChurchSelectCriteriaViewModel(string caller)
        {
            Caller = caller;

            //*******************************
            // SearchByCode Command
            //*******************************
            SearchByChurchCode = new Command <string> (async (code) => 
            {
                ErrMsg = "";

                // Only length is checked. For example, "AB12" (4 characters) passes, while "ABCDE"
                // (5) and an empty or null code are rejected before any busy indicator or lookup.
                if (string.IsNullOrEmpty(code) || code.Length > 4)
                {
                    ErrMsg = "Please enter a 1 to 4 digit alphanumeric code...";
                    return;
                }

                // Update UI
                Device.BeginInvokeOnMainThread(() => 
                {
                    IsBusy = true;
                });

                // Find church
                ErrMsg = await _repo.FoundChurchByCodeAsync(code);

                // Update UI
                if (ErrMsg.Length > 0)
                {
                    // Reached when the lookup returned a non-empty message. That message stays in
                    // ErrMsg for the view, and no member update follows.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                    return;
                }

                // Update or set member record since a church has been found.
                // 1. Set cloud if member is not in our data base
                // 2. Update the member record to our data base
                // 3. Update the email list in the case the member has fill in the entire account record
                // 4. Return to what ever page was the caller
                //----------------------------------------
                IMemberRepository memberRepo = new RepositoryLocator().GetService<IMemberRepository>();
                try
                {
                    // Pushes the locally held member record to the cloud. An exception here skips
                    // the email-list step and the MemberUpdatedInCloud message.
                    await memberRepo.UpdateCloudAsync(memberRepo.Get());

                    // Turn off busy indicator
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                }
                catch (Exception e)
                {
                    ErrMsg = e.Message;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                    return;
                }

                //Attempt to Update the email list 
                if (Caller == "AccountSetup")
                {
                    // A failure to join the email list is swallowed, so the message below still
                    // goes out once the cloud update has succeeded.
                    try
                    {
                        await memberRepo.AddToEmailListAsync();
                    }
                    catch (Exception)
                    {
                        // In the rare case it did not save.
                    }
                }

                // Sent only after UpdateCloudAsync completed without throwing.
                MessagingCenter.Send<ChurchSelectCriteriaViewModel>(this, "MemberUpdatedInCloud");
            });
            //*******************************
            // SearchByLocation Command
            //*******************************
            SearchByLocation = new Command (async () =>
            {
                ErrMsg = "";

                try
                {
                    // Update UI
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = true;
                    });

                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);

                    if (status != PermissionStatus.Granted)
                    {
                        // If the platform says a rationale should be shown, the view is asked
                        // through LocationPermissionRequired to handle it and no search runs.
                        // Without a rationale, the code falls through to GetLocationAsync, and a
                        // PermissionException from it lands in the catch below.
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                        {
                            // Update UI
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                IsBusy = false;
                            });

                            MessagingCenter.Send<ChurchSelectCriteriaViewModel>(this, "LocationPermissionRequired");
                            return;
                        }
                    }

                    // Medium accuracy is requested, and the result feeds a 50-mile search.
                    var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));

                    // A null location (the phone cannot tell) is reported; IsBusy is cleared below.
                    if (location == null)
                        ErrMsg = "Your location is not available...";
                    else
                    {
                        // Search type "0" pairs with coordinates and a 50-mile radius, and the
                        // double coordinates are converted to decimal. An empty stored MG is sent
                        // as null, so MG "" becomes null while "X1" is passed as is.
                        Churches = await _repo.GetChurchesAsync
                            (new ChurchSearchParams()
                                {
                                    MG = Settings.MG.Length == 0 ? null : Settings.MG,
                                    SearchType = "0",
                                    Latitude = Convert.ToDecimal(location.Latitude),
                                    Longitude = Convert.ToDecimal(location.Longitude),
                                    Miles = 50
                                });

                        // Churches in range?
                        if (Churches == null || Churches.Count == 0)
                        {
                            // A null result and an empty list both count as no churches in range.
                            ErrMsg = "No churches are within range...";

                            // Update UI
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                IsBusy = false;
                            });

                            return;
                        }

                        // Update UI
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The view is told through the Churches message only when at least one
                            // church came back.
                            IsBusy = false;
                        });

                        // Send message to become listview list
                        MessagingCenter.Send<ChurchSelectCriteriaViewModel>(this, "Churches");
                    }
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    // The Essentials-specific exceptions are caught before the general one. Each
                    // branch only copies the exception's message into ErrMsg.
                    ErrMsg = fnsEx.Message;
                }
                catch (PermissionException pEx)
                {
                    ErrMsg = pEx.Message;
                }
                catch (Exception ex)
                {
                    ErrMsg = ex.Message;
                }
                finally
                {
                    // Every way out, an error included, ends the busy indicator.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                }
            });
            //*******************************
            // SearchByZipCode Command
            //*******************************
            SearchByZipCode = new Command<string>(async(zipCode) =>
            {
                ErrMsg = "";

                // Only null is rejected here, so any other string, empty included, goes to the
                // repository.
                if (zipCode == null)
                {
                    ErrMsg = "Please enter a zip code...";
                    return;
                }

                // Update UI
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = true;
                });

                // Search type "1" pairs with a zip code instead of coordinates, and MG follows the
                // same empty-to-null rule as the location search.
                Churches = await _repo.GetChurchesAsync
                    (new ChurchSearchParams()
                        {
                            MG = Settings.MG.Length == 0 ? null : Settings.MG,
                            SearchType = "1",
                            ZIPCode = zipCode
                        });

                // Churches in range?
                if (Churches == null || Churches.Count == 0)
                {
                    // As in the location search, a null or empty result sets an error and skips
                    // the Churches message.
                    ErrMsg = "No churches available for this zip code...";

                    // Update UI
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });

                    return;
                }

                // Update UI
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                });

                // Send message to become listview list
                MessagingCenter.Send<ChurchSelectCriteriaViewModel>(this, "Churches");
            });
        }
    }
}
