<?xml version="1.0" encoding="utf-8"?>
<!-- Turns an FB2 book into the FlowDocument markup the reader shows (Fb2Reader, loaded from the
     current directory). Blocks name the styles the page puts in the document's resources (B, P, S,
     HeaderBT, HeaderT, HeaderST, Epigraph, Annotation, Code, Blockquote, TextAuthor, Stanza, Verse);
     an element with an id is named after it, so "#id" links find it; an image carries its binary
     in Tag and the page decodes it once the document is built. The book title is handed to the
     page through reader:BookTitle. -->
<xsl:stylesheet version="1.0"
                xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:fb="http://www.gribuser.ru/xml/fictionbook/2.0"
                xmlns:l="http://www.w3.org/1999/xlink"
                xmlns:reader="urn:fb2library:reader"
                xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
                exclude-result-prefixes="fb l reader">
  <xsl:output method="xml" encoding="utf-8" omit-xml-declaration="yes" indent="no"/>
  <xsl:strip-space elements="fb:body fb:section fb:title fb:epigraph fb:cite fb:poem fb:stanza fb:annotation fb:table fb:tr"/>

  <xsl:key name="binaries" match="fb:binary" use="@id"/>
  <xsl:key name="ids" match="*[@id]" use="@id"/>

  <xsl:template match="/">
    <FlowDocument>
      <xsl:apply-templates select="fb:FictionBook/fb:description/fb:title-info/fb:book-title"/>
      <xsl:apply-templates select="fb:FictionBook/fb:description/fb:title-info/fb:annotation"/>
      <xsl:apply-templates select="fb:FictionBook/fb:body"/>
    </FlowDocument>
  </xsl:template>

  <!-- An id as a XAML name: the first element with an id gets it, with "_" in front and the
       characters a name can't hold turned into "_". -->
  <xsl:template name="name">
    <xsl:if test="@id and generate-id(key('ids', @id)[1]) = generate-id()">
      <xsl:attribute name="Name">
        <xsl:call-template name="xaml-name">
          <xsl:with-param name="id" select="@id"/>
        </xsl:call-template>
      </xsl:attribute>
    </xsl:if>
  </xsl:template>

  <xsl:template name="xaml-name">
    <xsl:param name="id"/>
    <xsl:value-of select="concat('_', translate($id, '-.:/ #', '______'))"/>
  </xsl:template>

  <xsl:template match="fb:book-title">
    <Paragraph Style="{{DynamicResource HeaderBT}}">
      <xsl:value-of select="reader:BookTitle(text())"/>
    </Paragraph>
  </xsl:template>

  <xsl:template match="fb:title-info/fb:annotation">
    <Section Style="{{DynamicResource S}}">
      <xsl:for-each select="*">
        <Paragraph Style="{{DynamicResource Annotation}}">
          <xsl:apply-templates/>
        </Paragraph>
      </xsl:for-each>
    </Section>
  </xsl:template>

  <xsl:template match="fb:body | fb:section">
    <Section Style="{{DynamicResource S}}">
      <xsl:call-template name="name"/>
      <xsl:apply-templates select="*"/>
    </Section>
  </xsl:template>

  <!-- The body's title is the book's heading; a section's title its chapter heading. -->
  <xsl:template match="fb:title">
    <xsl:variable name="style">
      <xsl:choose>
        <xsl:when test="parent::fb:body">HeaderBT</xsl:when>
        <xsl:otherwise>HeaderT</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:for-each select="fb:p">
      <Paragraph Style="{{DynamicResource {$style}}}">
        <xsl:call-template name="name"/>
        <xsl:apply-templates/>
      </Paragraph>
    </xsl:for-each>
  </xsl:template>

  <xsl:template match="fb:subtitle">
    <Paragraph Style="{{DynamicResource HeaderST}}">
      <xsl:call-template name="name"/>
      <xsl:apply-templates/>
    </Paragraph>
  </xsl:template>

  <xsl:template match="fb:p">
    <Paragraph>
      <xsl:call-template name="name"/>
      <xsl:apply-templates/>
    </Paragraph>
  </xsl:template>

  <xsl:template match="fb:section/fb:annotation">
    <Section Style="{{DynamicResource S}}">
      <xsl:call-template name="name"/>
      <xsl:for-each select="*">
        <Paragraph Style="{{DynamicResource Annotation}}">
          <xsl:apply-templates/>
        </Paragraph>
      </xsl:for-each>
    </Section>
  </xsl:template>

  <xsl:template match="fb:empty-line">
    <Paragraph/>
  </xsl:template>

  <xsl:template match="fb:epigraph">
    <Section Style="{{DynamicResource Epigraph}}">
      <xsl:call-template name="name"/>
      <xsl:apply-templates select="*"/>
    </Section>
  </xsl:template>

  <xsl:template match="fb:cite">
    <Section Style="{{DynamicResource Blockquote}}">
      <xsl:call-template name="name"/>
      <xsl:apply-templates select="*"/>
    </Section>
  </xsl:template>

  <xsl:template match="fb:text-author">
    <Paragraph Style="{{DynamicResource TextAuthor}}">
      <xsl:apply-templates/>
    </Paragraph>
  </xsl:template>

  <xsl:template match="fb:poem">
    <Section Style="{{DynamicResource S}}">
      <xsl:call-template name="name"/>
      <xsl:apply-templates select="*"/>
    </Section>
  </xsl:template>

  <xsl:template match="fb:stanza">
    <Section Style="{{DynamicResource Stanza}}">
      <xsl:apply-templates select="*"/>
    </Section>
  </xsl:template>

  <xsl:template match="fb:v">
    <Paragraph Style="{{DynamicResource Verse}}">
      <xsl:apply-templates/>
    </Paragraph>
  </xsl:template>

  <xsl:template match="fb:date">
    <Paragraph Style="{{DynamicResource TextAuthor}}">
      <xsl:apply-templates/>
    </Paragraph>
  </xsl:template>

  <!-- A table's rows become paragraphs, its cells separated by tabs. -->
  <xsl:template match="fb:table">
    <Section Style="{{DynamicResource S}}">
      <xsl:call-template name="name"/>
      <xsl:for-each select="fb:tr">
        <Paragraph>
          <xsl:for-each select="*">
            <xsl:if test="position() &gt; 1">
              <xsl:text>&#9;</xsl:text>
            </xsl:if>
            <xsl:apply-templates/>
          </xsl:for-each>
        </Paragraph>
      </xsl:for-each>
    </Section>
  </xsl:template>

  <xsl:template match="fb:emphasis">
    <Italic>
      <xsl:apply-templates/>
    </Italic>
  </xsl:template>

  <xsl:template match="fb:strong">
    <Bold>
      <xsl:apply-templates/>
    </Bold>
  </xsl:template>

  <xsl:template match="fb:strikethrough">
    <Span TextDecorations="Strikethrough">
      <xsl:apply-templates/>
    </Span>
  </xsl:template>

  <xsl:template match="fb:sup">
    <Span BaselineAlignment="Superscript">
      <xsl:apply-templates/>
    </Span>
  </xsl:template>

  <xsl:template match="fb:sub">
    <Span BaselineAlignment="Subscript">
      <xsl:apply-templates/>
    </Span>
  </xsl:template>

  <xsl:template match="fb:code">
    <Span Style="{{DynamicResource Code}}">
      <xsl:apply-templates/>
    </Span>
  </xsl:template>

  <!-- "#id" links point at the named element; other links go out as they are. -->
  <xsl:template match="fb:a">
    <Hyperlink>
      <xsl:attribute name="NavigateUri">
        <xsl:choose>
          <xsl:when test="starts-with(@l:href, '#')">
            <xsl:text>#</xsl:text>
            <xsl:call-template name="xaml-name">
              <xsl:with-param name="id" select="substring(@l:href, 2)"/>
            </xsl:call-template>
          </xsl:when>
          <xsl:otherwise>
            <xsl:value-of select="@l:href"/>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:apply-templates/>
    </Hyperlink>
  </xsl:template>

  <xsl:template match="fb:image" name="image">
    <Image Stretch="Uniform" StretchDirection="DownOnly">
      <xsl:attribute name="Tag">
        <xsl:value-of select="normalize-space(key('binaries', substring-after(@l:href, '#')))"/>
      </xsl:attribute>
    </Image>
  </xsl:template>

  <xsl:template match="fb:body/fb:image | fb:section/fb:image">
    <BlockUIContainer>
      <xsl:call-template name="name"/>
      <xsl:call-template name="image"/>
    </BlockUIContainer>
  </xsl:template>

  <xsl:template match="fb:p/fb:image | fb:v/fb:image | fb:subtitle/fb:image">
    <InlineUIContainer>
      <xsl:call-template name="image"/>
    </InlineUIContainer>
  </xsl:template>

  <xsl:template match="text()">
    <xsl:value-of select="."/>
  </xsl:template>
</xsl:stylesheet>
