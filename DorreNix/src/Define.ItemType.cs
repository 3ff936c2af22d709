/*
 * Kinds of nodes in the item tree, numbered from 0 in order. TabIndexConverter compares these int
 * values, so reordering them changes its mapping.
 */
namespace DorreNix
{
    // 項目の種類
    public enum ItemType
    {
        ECI = 0,
        RTedge,
        Tags,
        Tag,
        Datasets,
        Dataset,
        DatasetTagRefs,
        DatasetTagRef,
        TagRefs,
        TagRef,
        TagRefsIN,
        TagRefIN,
        TagRefsOUT,
        TagRefOUT,
        Collectors,
        Collector,
        CollectorRefs,
        CollectorRef,
        MailBoxes,
        MailBox,
        Services,
        Service
    }
}
