// Stand-in for com.evrivo.lib.modals' ModalClasses (outside library, not available): the size classes of a FormModal.
namespace com.evrivo.lib.modals.GenericModals
{
    public static class ModalClasses
    {
        public const string SmallModal = "form-modal-small";

        public const string MediumModal = "form-modal-medium";
    }
}
