/*
 * Sets up the static AutoMapper configuration with a string rule and three profiles, then
 * validates it.
 */
namespace LanraTec.Data.AutoMapper
{
    using Api;
    using BestPractice;
    using global::AutoMapper;
    using MedicalDirector;

    public static class AutoMapperConfig
    {
        public static void Register()
        {
            Mapper.Initialize(config =>
            {
                // Maps null source strings to empty strings.
                config.CreateMap<string, string>().ConvertUsing(value => value ?? string.Empty);

                config.AddProfile<ApiProfile>();
                config.AddProfile<BestPracticeProfile>();
                config.AddProfile<MedicalDirectorProfile>();
            });

            // Throws here if any map leaves destination members unmapped.
            Mapper.Configuration.AssertConfigurationIsValid();
        }
    }
}
