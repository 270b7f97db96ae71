/*
 * Pairs a stored code with the text shown for it.
 */
namespace WeOnlineApp.CommonManager.States
{
    public class StateDisplayDto
    {
        public string CodeValue { get; set; }

        public string DisplayValue { get; set; }
    }
}
