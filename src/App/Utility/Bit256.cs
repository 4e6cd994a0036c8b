/*
 * Stores 256 flags in eight 32-bit ints, addressed by a bit number from 0 to 255 rather than by
 * word index. Each single-bit operation takes the number as an object and checks it with
 * _CheckRange. It then splits the number into a word index and a bit position with
 * _CalcIndexAndPos and masks that word. Numbers outside 0–255 are ignored by On and Off and read
 * as off by Test. Whole-set operations (Clear, Add, Reverse and copying) work word by word, and
 * GetBody exposes the raw words so one instance can read another's.
 */
namespace App.Utility
{
  using System;

  ///--------------------------------------------------------------------------------
  /// <summary>
  /// ３２ｂｉｔで配置して管理するための２５６ｂｉｔ格納クラス
  ///
  /// 拡張子がCのデータを操作する場合も念頭に入れて、
  /// インデックスを指定して操作する方式は辞め 0 〜 255 で記述可能とした
  /// 　型変換時にオーバーフローが起きても知らね・・・
  /// </summary>
  ///--------------------------------------------------------------------------------
  public class Bit256
  {
    //  定数定義
    private const int cNUM_BODY = 8;

    //  メンバ変数定義
    private int[] m_bit = new int[ cNUM_BODY ];

    //--------------------------------------------------------------------------------
    /// <summary>
    /// デフォルトのコンストラクタ
    /// </summary>
    //--------------------------------------------------------------------------------
    public Bit256()
    { this.Clear(); }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// コピーコンストラクタ
    /// </summary>
    /// <param name="in_rSrc">
    /// ソース
    /// </param>
    //--------------------------------------------------------------------------------
    public Bit256( Bit256 in_rSrc )
    {
      // Copies the source word by word through GetBody into this instance's own array, so the two
      // instances share no storage.
      for( int id = 0; id < cNUM_BODY; ++id )
      {
        m_bit[ id ] = in_rSrc.GetBody( id );
      }
    }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// 全ビットOFF
    /// </summary>
    //--------------------------------------------------------------------------------
    public void Clear()
    {
      // Zeroes all eight words, so every one of the 256 bits reads as off.
      for( int i = 0; i < cNUM_BODY; ++i )
      {
        m_bit[ i ] = 0;
      }
    }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// ビットをONにする
    /// </summary>
    /// <param name="in_bitNo">
    /// 対象のビット番号（引数の型はＣ言語ライクである）
    /// </param>
    //--------------------------------------------------------------------------------
    public void On( object in_bitNo )
    {
      // A number outside 0–255 makes the call do nothing instead of indexing past the array.
      if( this._CheckRange( in_bitNo ) )
      {
        int index = 0;
        int pos = 0;

        this._CalcIndexAndPos( in_bitNo, out index, out pos );
        // For position 31 the shift yields a negative int, which is still a valid bit pattern in
        // the word.
        m_bit[ index ] |= ( 1 << pos );
      }
    }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// ビットをONにする（回りくどいのでOn()の別名）
    /// </summary>
    /// <param name="in_bitNo">
    /// 対象のビット番号（引数の型はＣ言語ライクである）
    /// </param>
    //--------------------------------------------------------------------------------
    public void Set( object in_bitNo )
    { this.On( in_bitNo ); }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// ビットをOFFにする
    /// </summary>
    /// <param name="in_bitNo">
    /// 対象のビット番号（引数の型はＣ言語ライクである）
    /// </param>
    //--------------------------------------------------------------------------------
    public void Off( object in_bitNo )
    {
      if( this._CheckRange( in_bitNo ) )
      {
        int index = 0;
        int pos = 0;

        this._CalcIndexAndPos( in_bitNo, out index, out pos );
        // Clears only the chosen bit: position 3 gives the mask ~8, which keeps every other bit of
        // the word.
        m_bit[ index ] &= ~( 1 << pos );
      }
    }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// ビットをOFFにする（回りくどいのでOff()の別名）
    /// </summary>
    /// <param name="in_bitNo">
    /// 対象のビット番号（引数の型はＣ言語ライクである）
    /// </param>
    //--------------------------------------------------------------------------------
    public void Reset( object in_bitNo )
    { this.Off( in_bitNo ); }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// 指定したビットがONであるかを調べる
    /// </summary>
    /// <param name="in_bitNo">
    /// 対象のビット番号（引数の型はＣ言語ライクである）
    /// </param>
    /// <returns>
    /// ビットがONか　それ以外なら false を返す
    /// </returns>
    //--------------------------------------------------------------------------------
    public bool Test( object in_bitNo )
    {
      if( this._CheckRange( in_bitNo ) )
      {
        int index = 0;
        int pos = 0;

        this._CalcIndexAndPos( in_bitNo, out index, out pos );
        // Compares against zero instead of testing for a positive value, because bit 31 makes the
        // masked word negative.
        return 0 != ( m_bit[ index ] & ( 1 << pos ) ) ? true : false;
      }
      // Out-of-range numbers read as off.
      return false;
    }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// 指定したビットを反転させる
    /// </summary>
    /// <param name="in_bitNo">
    /// 対象のビット番号（引数の型はＣ言語ライクである）
    /// </param>
    //--------------------------------------------------------------------------------
    public void Flip( object in_bitNo )
    {
      // Each step repeats the range check, so an out-of-range number tests false and the Set that
      // follows does nothing.
      if( true == this.Test( in_bitNo ) )
      {
        this.Reset( in_bitNo );
      }
      else
      {
        this.Set( in_bitNo );
      }
    }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// 指定したインデックスのボディを取得する
    /// </summary>
    /// <param name="in_id">
    /// インデックス
    /// </param>
    /// <returns>
    /// ボディを返す
    /// </returns>
    //--------------------------------------------------------------------------------
    public int GetBody( int in_id )
    {
      // Ids of 8 or more return 0, so Add and the copy constructor see missing words as empty.
      if( cNUM_BODY > in_id )
      {
        return m_bit[ in_id ];
      }
      return 0 ;  //  なにかとどんくさいやり方
    }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// 指定した数値を一括でONにする
    /// </summary>
    /// <param name="in_rAddValue">
    /// 対象のビット集合
    /// </param>
    //--------------------------------------------------------------------------------
    public void Add( Bit256  in_rAddValue )
    {
      for( int id = 0; id < cNUM_BODY; ++id )
      {
        // ORs the other set into this one; bits already on stay on, and the argument is left
        // unchanged.
        m_bit[ id ] |= in_rAddValue.GetBody( id );
      }
    }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// 最初にONになっているBit番号を取得する
    /// </summary>
    /// <returns>
    /// Bit番号（０オリジン）
    /// Bitが全部Offなら　-1
    /// </returns>
    //--------------------------------------------------------------------------------
    public int GetFirstOnBitIndex()
    {
      int bitNo = -1;

      // Scans from the lowest number upward. With word 0 empty and word 1 equal to 4, the first
      // hit is 32 + 2 = 34.
      for( int i = 0; i < cNUM_BODY * 32; ++i )
      {
        if( true == this.Test( i ) )
        {
          return i ;
        }
      }

      // Still -1 here, because the loop returns as soon as any bit is on.
      return bitNo ;
    }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// 全ビットを反転させる
    /// </summary>
    //--------------------------------------------------------------------------------
    public void Reverse()
    {
      for( int id = 0; id < cNUM_BODY; ++id )
      {
        // Inverts whole words; all 32 bits of each word are valid bit numbers, so no masking is
        // needed.
        m_bit[ id ] = ~m_bit[ id ];
      }
    }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// インデックスと該当位置を計算する
    /// </summary>
    /// <param name="in_bitNo">
    /// 対象のビット番号（引数の型はＣ言語ライクである）
    /// </param>
    /// <param name="out_rIndex">
    /// インデックスを返す（このメソッドで実装）
    /// </param>
    /// <param name="out_rPos">
    /// ポジションを返す（このメソッドで実装）
    /// </param>
    //--------------------------------------------------------------------------------
    private void _CalcIndexAndPos( object in_bitNo, out int out_rIndex, out int out_rPos )
    {
      // Accepts any argument that Convert.ChangeType can turn into an int, such as a byte, short
      // or int.
      int bitNo = (int)System.Convert.ChangeType( in_bitNo, typeof( int ) );

      // Divides by 32 (4 bytes times 8), so bit 37 gives index 1 and position 5. Callers run
      // _CheckRange first, so the index stays within the eight words.
      out_rIndex = bitNo / ( sizeof( int ) * 8 );
      out_rPos   = bitNo % ( sizeof( int ) * 8 );
    }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// 指定したビット番号が範囲内であるか調べる
    /// </summary>
    /// <param name="in_bitNo">
    /// 対象のビット番号（引数の型はＣ言語ライクである）
    /// </param>
    /// <returns>
    /// 範囲内なら true
    /// </returns>
    //--------------------------------------------------------------------------------
    private bool _CheckRange( object in_bitNo )
    {
      int bitNo = (int)System.Convert.ChangeType( in_bitNo, typeof( int ) );

      // Valid numbers run from 0 to 255, which is 8 words × 32 bits.
      return 0 <= bitNo &&  cNUM_BODY * 32 > bitNo ? true : false ;
    }
  }//  public class Bit256
}
