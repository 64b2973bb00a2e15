/*
 * Maps each repository interface to a single concrete instance, so callers can ask for a service
 * by interface type. Every new locator builds its own new set of repository objects, and lookups
 * return the instance stored in that locator.
 */
using CalvaNo.Services.Interfaces;
using System;
using System.Collections.Generic;

namespace CalvaNo.Services
{
    //This gets the proper service class that needs to get used. 
    public class RepositoryLocator
    {
        internal RepositoryLocator()
        {
            // Keys are Type objects from typeof, and GetService looks them up the same way.
            services = new Dictionary<object, object>();

            // Add throws ArgumentException if a key is added twice, so each interface may be
            // registered only once.
            services.Add(
                typeof(IAnnouncementCommentsRepository),
                new AnnouncementCommentsRepository());

            services.Add(
                typeof(IAnnouncementsAdminRepository),
                new AnnouncementsAdminRepository());

            services.Add(
                typeof(IAnnouncementsRepository),
                new AnnouncementsRepository());

            services.Add(
               typeof(IBannedTextRepository),
               new BannedTextRepository());

            services.Add(
                typeof(IChurchesRepository),
                new ChurchesRepository());
            services.Add(
                typeof(ICCardRepository),
                new CCardRepository());

            services.Add(
                typeof(IEventsRepository),
                new EventsRepository());

            services.Add(
                typeof(IImageRepository),
                new ImageRepository());

            services.Add(
                typeof(INotesRepository),
                new NotesRepository());

            // The class name NotificationSettingsRespository is used as it stands.
            services.Add(
                typeof(INotificationSettingsRepository),
                new NotificationSettingsRespository());

            services.Add(
                typeof(IPrayersRepository),
                new PrayersRepository());

            services.Add(
                typeof(IProfileRepository),
                new ProfileRepository());

            services.Add(
                typeof(ISermonsRepository),
                new SermonsRepository());

            services.Add(
                typeof(ITeamsRepository),
                new TeamsRepository());

            services.Add(
                typeof(IMemberRepository),
                new MemberRepository());
           

        }
        
        /// <summary>
        /// T must be the exact interface registered. Asking for a concrete class or a base
        /// interface finds no entry.
        /// </summary>
        public T GetService<T>()
        {
            try
            {
                return (T)services[typeof(T)];
            }
            catch (KeyNotFoundException)
            {
                // A missing key becomes a general Exception, so callers cannot catch
                // KeyNotFoundException.
                throw new Exception("The requested service is not registered");
            }
        }

        IDictionary<object, object>
            services;
    }
}
