using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CalvaNo.Helpers;
using CalvaNo.UserControls;
using CalvaNo.ViewModels;

namespace CalvaNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnnouncementAdmin : ContentPage
    {
        /// <summary>
        /// The view model class is internal, so this field stays private.
        /// </summary>
        AnnouncementAdminViewModel _vm;

        /// <summary>
        /// An empty id starts a new announcement; any other id edits the stored one.
        /// </summary>
        public AnnouncementAdmin(string id)
        {
            _vm = new AnnouncementAdminViewModel(id);
            InitializeComponent();

            // Dlg, FramedDate and FramedTime take their settings in their constructors, which XAML
            // cannot pass, so the schedule dialog is assembled here around the XAML content: the
            // picked day goes into DatePublished, the time into ScheduleTime.
            scheduleDlgContent.Children.Insert(1, new FramedDate(new DateCtrlParams { BindingProperty = "Announcement.DatePublished" }));
            scheduleDlgContent.Children.Insert(2, new FramedTime(new TimeCtrlParams { BindingProperty = "ScheduleTime" }));
            Xamarin.Forms.Application.Current.Resources.TryGetValue("appColor", out object appColor);
            scheduleDlgHost.Content = null;
            scheduleDlgHost.Content = new Dlg(new DlgParams { AppColor = appColor, BindingProperty = "ShowScheduleDlg", Content = scheduleDlgContent });

            BindingContext = _vm;
            On<iOS>().SetUseSafeArea(true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }

        async void LoadAnnouncement()
        {
            await _vm.InitializeVM();
            RefreshImg();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loaded only once, so coming back (for example from the image picker) keeps the edits.
            if (_vm.Announcement == null)
            {
                LoadAnnouncement();
            }

            // The save methods and the back arrow all end in NavigateBack.
            MessagingCenter.Subscribe<BaseViewModel>(this, "NavigateBack", (sender) =>
            {
                Navigation.PopAsync();
            });
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<BaseViewModel>(this, "NavigateBack");
            base.OnDisappearing();
        }

        async void OnAddImg(object sender, EventArgs e)
        {
            await _vm.UploadImgAsync();
            RefreshImg();
        }

        async void OnClearImg(object sender, EventArgs e)
        {
            await _vm.ClearImgAsync();
            RefreshImg();
        }

        async void OnSaveDraft(object sender, EventArgs e)
        {
            if (_vm.IsDataValid())
            {
                await _vm.SaveDraftAsync();
            }
        }

        async void OnPublish(object sender, EventArgs e)
        {
            if (_vm.IsDataValid())
            {
                await _vm.PublishAsync();
            }
        }

        void OnSchedule(object sender, EventArgs e)
        {
            if (_vm.IsDataValid())
            {
                _vm.ShowScheduleDlg = true;
            }
        }

        void OnCancelSchedule(object sender, EventArgs e)
        {
            _vm.ShowScheduleDlg = false;
        }

        async void OnConfirmSchedule(object sender, EventArgs e)
        {
            // ScheduleAsync only marks the announcement as scheduled, so the chosen day (bound to
            // DatePublished) and time are combined here first.
            _vm.Announcement.DatePublished = _vm.Announcement.DatePublished.Date + _vm.ScheduleTime;
            _vm.ShowScheduleDlg = false;
            await _vm.ScheduleAsync();
        }

        /// <summary>
        /// Announcement raises no change events, so the picture is set again whenever ImgNm may
        /// have changed.
        /// </summary>
        void RefreshImg()
        {
            bool hasImg = !string.IsNullOrEmpty(_vm.Announcement.ImgNm);
            announcementImg.Source = hasImg ? (ImageSource)(Settings.StorageAnnouncementImgBaseURL + _vm.Announcement.ImgNm) : null;
            announcementImg.IsVisible = hasImg;
            clearImgButton.IsVisible = hasImg;
        }
    }
}
