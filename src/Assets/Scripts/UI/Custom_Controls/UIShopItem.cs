/*
 * A shop grid cell. It shows a good's icon, a price sprite named "money_icon_" plus the price
 * type, the price, and the name wrapped at 22. A mask covers the cell when the stock count is 0.
 * Clicks are forwarded to the grid's OnClick.
 */
using UnityEngine;
public class UIShopItem : UIGridItem
{
    public UIGoodsItem Icon;
    public tk2dSprite PriceTypeIcon;
    public TextMesh PriceCount;
    public TextMesh Name;
    public tk2dUIItem UIItem;

    public GameObject None_Mask;

    private ShopGoods _data;

    void Awake()
    {
        UIItem.OnClick += OnItemClicked;
    }

    private void OnItemClicked()
    {
        OnClick(this);
        
    }

    /// <summary>
    /// Data that is not a ShopGoods leaves the cell showing its previous good.
    /// </summary>
    protected override void DoSetData(IGridDataHolder data)
    {
        _data = data as ShopGoods;
        if (_data == null)
        {
            return;
        }

        None_Mask.SetActive(_data.Data.num == 0);

        Icon.SetData(_data.Node);
        PriceTypeIcon.SetSprite("money_icon_" + _data.Data.price_type);
        PriceCount.text = _data.Data.price.ToString();
        Name.text = _data.Node.Config.name.WarpWord(11 * 2);
    }

    public ShopGoods Data
    {
        get { return _data; }
    }
}
