/*
 * Keeps a paged, searchable patient list for the view: each load asks the SOAP client for one page
 * of patients matching the current search and appends the results to an observable collection.
 * Page number and search text are shared fields that all loads read. A new search or a cleared
 * search resets them and empties the list before loading, while loading more moves to the next
 * page. Each operation sets IsRefreshing while it runs so the view can show a busy indicator.
 */
using IxriRex.Models;
using System.Collections.ObjectModel;
using System.ComponentModel;


#pragma warning disable CS0618 // Type or member is obsolete

namespace IxriRex.ViewModels
{
    public class PatientsViewModel : INotifyPropertyChanged
    {

        public SoapServiceClient soapClient;

        /// <summary>
        /// Only appended to by GetPatients and emptied by the search paths, so it holds every page
        /// loaded since the last reset.
        /// </summary>
        public ObservableCollection<Patient> listofpatients { get; private set; } = new ObservableCollection<Patient>();

        private const int RefreshDuration = 2;
        private const int MaximumItemCount = 250;
        private int itemsPerPage = 15;
        private int currentPage = 1;
        private string search = "";

        bool isRefreshing;
        public System.Windows.Input.ICommand LoadMoreDataCommand
        {
            get
            {
                // A new Command is built on each read, and each one runs the next-page load.
                return new Command(async () => await GetNextPageOfData());
            }
        }

        public System.Windows.Input.ICommand RefreshCommand
        {
            get { return new Command(async () => await RefreshDataAsync()); }
        }

        public System.Windows.Input.ICommand PerformSearch
        {
            get { return new Command<string>(async (query) => await SearchDataAsync(query)); }
        }

        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public PatientsViewModel()
        {
             // The first load runs without being awaited, so the list fills in after construction
             // returns.
             soapClient = new SoapServiceClient();
            GetPatients();
        }

        // Handle search text cleared event
        public async void SearchTextClearedCommand()
        {
            IsRefreshing = true;

            // The list is cleared and the page reset before loading, so page 1 with no search is
            // loaded again from an empty list.
            listofpatients.Clear();
            search = "";
            currentPage = 1;
            await GetPatients();

            IsRefreshing = false;
        }


        private async Task SearchDataAsync(string query)
        {
            IsRefreshing = true;
            listofpatients.Clear();
            search = query;
            currentPage = 1;
            await GetPatients();
            IsRefreshing = false;
        }
        private async Task GetNextPageOfData()
        {
            IsRefreshing = true;

            // Stops paging once the pages already loaded reach the cap: with 15 per page, page 16
            // (240 < 250) still moves to page 17, but page 17 (255) does not.
            if ((itemsPerPage * currentPage) < MaximumItemCount)
            {
                ++currentPage;

                await GetPatients();
            }

            IsRefreshing = false;
        }

        private async Task RefreshDataAsync()
        {
            IsRefreshing = true;

            // Only keeps the refresh indicator on for two seconds; the list itself is not reloaded
            // here.
            await Task.Delay(TimeSpan.FromSeconds(RefreshDuration));

            IsRefreshing = false;
        }

        public async Task<bool> GetPatients()
        {
            // The database name comes from app preferences and falls back to an empty string when
            // unset.
            string SqlDB = Preferences.Default.Get("Database", "");
            List<Patient> results = await soapClient.GetPatientData(SqlDB, currentPage, itemsPerPage, search);

            // A null result adds nothing, and the method returns true in every case.
            if (results != null)
            {
                foreach (Patient patient in results)
                {
                    listofpatients.Add(patient);
                }
            }

            return true;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
