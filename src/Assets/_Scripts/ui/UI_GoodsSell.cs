/*
 * Popup for choosing how many of one item to sell and sending the sale. SetGoodsInfo must run
 * first: it stores the item, starts the count at 1 and fills the texts that UpdatePrice refreshes
 * after every change. The minus and plus buttons step the count on press, and while a button is
 * held, FixedUpdate repeats the step. Max jumps to the full stack, and Sell sends the count to the
 * server.
 */
using UnityEngine;

public class UIGoodsSell : UIPopBase
{
    public UIGoodsItem Icon;
    public TextMesh GoodsName;
    public TextMesh Text_Price;
    public TextMesh Text_PriceTotal;
    public TextMesh Text_GoodsName;
    public TextMesh Text_SellNumber;

    public tk2dUIItem ButtonLeft;
    public tk2dUIItem ButtonRight;
    public tk2dUIItem ButtonMax;
    public tk2dUIItem ButtonSell;
    public tk2dUIItem ButtonClose;

    private GoodsNode _info;
    tk2dUIItem _currentDownButton;
    int _number;
    int _step;

    protected override void _Awake()
    {
        base._Awake();
        ButtonLeft.OnDownUIItem += OnButtonDown;
        ButtonRight.OnDownUIItem += OnButtonDown;
        ButtonLeft.OnUpUIItem += OnButtonUp;
        ButtonRight.OnUpUIItem += OnButtonUp;
        ButtonClose.OnClick += OnCloseClick;
        ButtonMax.OnClick += OnMaxClick;
        ButtonSell.OnClick += OnSellClick;
    }

    void OnCloseClick()
    {
        Close();
    }

    void OnMaxClick()
    {
        _number = _info.Number;
        UpdatePrice();
    }

    void OnSellClick()
    {
        // Sends only a count between 1 and the stack size.
        if (_number > 0 && _number <= _info.Number)
        {
            mySingleton<MyNetManager>.Instance.goodsController.Shop_Sell(_info.Id, _number);
        }
    }

    /// <summary>
    /// A fresh press sets a 20-tick delay. While the button is held, repeats come from FixedUpdate
    /// and keep the shorter delay it sets. Minus stops at 1 and plus at the stack size.
    /// </summary>
    void OnButtonDown(tk2dUIItem item)
    {
        if (_currentDownButton == null)
        {
            _step = 20;
        }
        _currentDownButton = item;
        if (_currentDownButton == ButtonLeft)
        {
            _number = Mathf.Max(1, _number - 1);
        }
        else
        {
            _number = Mathf.Min(_info.Number, _number + 1);
        }
        UpdatePrice();
    }

    void OnButtonUp(tk2dUIItem item)
    {
        _currentDownButton = null;
    }

    void UpdatePrice()
    {
        Text_SellNumber.text = _number + "/" + _info.Number;
        // The total is unit price times count; for example, 15 each for 4 items gives 60.
        Text_PriceTotal.text = (_info.Config.price * _number).ToString();
    }

    /// <summary>
    /// While a button is held, 20 ticks count down and the step fires on the 21st tick. After that
    /// it fires every 5th tick: 4 ticks down to 0, then fire.
    /// </summary>
    void FixedUpdate()
    {
        if (_currentDownButton != null)
        {
            if (_step <= 0)
            {
                OnButtonDown(_currentDownButton);
                _step = 4;
            }
            else
            {
                _step--;
            }
        }
    }

    public void SetGoodsInfo(GoodsNode info)
    {
        _info = info;
        _number = 1;
        Icon.SetData(info);
        Text_GoodsName.text = StringUtil.WarpWord(_info.Config.name, 18);
        Text_Price.text = _info.Config.price.ToString();
        UpdatePrice();
    }
}
