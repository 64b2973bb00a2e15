/*
 * Adds display-only values to the prayer and prayer-comment models: combined author and comment
 * text, a description string, and edit and delete flags. Each setter stores the value and calls
 * the inherited OnPropertyChanged only when the value actually differs, so assigning the same
 * value twice raises no second notification. PrayersMenu just holds a list of menu items.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
namespace CalvaNo.Models
{
    public class PrayerCommentDisplay : PrayerComment
    {
        string byAndComment;
        public string ByAndComment
        {
            get
            {
                return byAndComment;
            }
            set
            {
                // string.Equals counts two nulls as equal, so assigning null to a fresh instance
                // raises no notification.
                if (string.Equals(byAndComment, value) == false)
                {
                    byAndComment = value;
                    OnPropertyChanged(nameof(ByAndComment));
                }
            }
        }

        /// <summary>
        /// Starts false, so the flag reads false until a caller sets it.
        /// </summary>
        bool canEdit = false;
        public bool CanEdit
        {
            get
            {
                return canEdit;
            }
            set
            {
                if (canEdit != value)
                {
                    canEdit = value;
                    OnPropertyChanged(nameof(CanEdit));
                }
            }
        }


    }
    public class PrayerDisplay : Prayer
    {
        string byDesc;
        bool canDeletePrayer = false;
        public string ByDesc
        {
            get
            {
                return byDesc;
            }
            set
            {
                if(string.Equals(byDesc, value) == false)
                {
                    byDesc = value;
                    OnPropertyChanged(nameof(ByDesc));
                }
            }
        }

        public bool CanDeletePrayer
        {
            get => canDeletePrayer;
            set
            {
                if (canDeletePrayer != value)
                {
                    canDeletePrayer = value;
                    OnPropertyChanged(nameof(CanDeletePrayer));
                }
            }
        }


    }
    public class PrayersMenu
    {
        public PrayersMenu()
        {
            // The list starts empty rather than null, so callers can add items right away.
            MenuItems = new List<PrayersMenuItem>();
        }
        public List<PrayersMenuItem> MenuItems { get; set; }
    }
}
